/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class CadastroPageOK : ContentPage
    {
        public CadastroPageOK()
        {
            InitializeComponent();
        }
    }
}
