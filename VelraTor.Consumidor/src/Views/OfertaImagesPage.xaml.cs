/*
 * Code-behind for the offer images page, which only loads its compiled XAML.
 */
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfertaImagesPage : ContentPage
    {
        public OfertaImagesPage()
        {
            InitializeComponent();
        }
    }
}
