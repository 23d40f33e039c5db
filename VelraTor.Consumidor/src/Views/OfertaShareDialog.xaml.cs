/*
 * Code-behind for the offer share dialog, which only loads its compiled XAML layout.
 */
using VelraTor.Consumidor.Helpers;
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfertaShareDialog : ContentPage
    {
        public OfertaShareDialog()
        {
            InitializeComponent();
        }
    }
}
