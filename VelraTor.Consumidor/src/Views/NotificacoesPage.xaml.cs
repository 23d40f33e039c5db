/*
 * Notifications page code-behind that highlights the notifications tab on its bottom menu after
 * loading the XAML.
 */
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class NotificacoesPage : ContentPage
    {
        public NotificacoesPage()
        {
            InitializeComponent();

            bottomMenu.SelectTabNotifications();
        }
    }
}
