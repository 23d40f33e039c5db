/*
 * Code-behind for the offer detail page, which only loads its XAML and highlights the offers tab
 * in the bottom menu.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using VelraTor.Consumidor.Helpers;
using VelraTor.Consumidor.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfertaDetailPage : ContentPage
    {
        public OfertaDetailPage()
        {
            InitializeComponent();

            // Select upoer tab
            bottomMenu.SelectTabOfertas();
        }
    }
}
