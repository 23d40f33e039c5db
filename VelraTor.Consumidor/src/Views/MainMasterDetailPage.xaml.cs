/*
 * Master-detail shell that loads its XAML layout and, on iOS only, gives its master pane a menu
 * icon image.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class MainMasterDetailPage : MasterDetailPage
    {
        public MainMasterDetailPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Master.Icon = "ic_menu.png";
            }
        }
    }
}
