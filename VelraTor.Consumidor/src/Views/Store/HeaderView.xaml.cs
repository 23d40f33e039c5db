/*
 * Code-behind for the store details header view, which only loads its compiled XAML layout.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using VelraTor.Consumidor.Helpers;
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views.Store
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : ContentView
    {
        public HeaderView()
        {
            InitializeComponent();
        }
    }
}
