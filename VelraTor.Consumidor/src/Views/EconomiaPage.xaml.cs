/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace VelraTor.Consumidor.Views
{
    public partial class EconomiaPage : ContentPage
    {
        public EconomiaPage()
        {
            InitializeComponent();
        }
    }
}
