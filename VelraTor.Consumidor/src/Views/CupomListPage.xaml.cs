/*
 * Coupon list page that marks the coupons tab on its bottom menu and gives its view model a
 * callback that scrolls the list to a given coupon.
 */
using VelraTor.Consumidor.ViewModels;
using VelraTor.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class CupomListPage : ContentPage
    {
        private CupomListPageViewModel _vm;

        public CupomListPage()
        {
            InitializeComponent();

            this.BottomMenu.SelectTabCoupons();

            NavigationPage.SetBackButtonTitle(this, "Voltar");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The callback is wired once per appearance; OnDisappearing clears both the callback
            // and the cached view model, so the next appearance reads BindingContext again.
            if ( _vm == null)
            {
                _vm = this.BindingContext as CupomListPageViewModel;

                if ( _vm != null)
                {
                    _vm.ScrollTopLV = (Cupom item) =>
                    {
                        ListView.ScrollTo(item, ScrollToPosition.Start, true);
                    };
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (_vm != null)
            {
                _vm.ScrollTopLV = null;
                _vm = null;
            }
        }
    }
}
