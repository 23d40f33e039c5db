/*
 * Code-behind for the password recovery page, which only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecuperarSenhaPage : ContentPage
    {
        public RecuperarSenhaPage()
        {
            InitializeComponent();
        }
    }
}
