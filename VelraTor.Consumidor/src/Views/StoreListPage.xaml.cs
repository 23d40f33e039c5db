/*
 * Code-behind for the store list page. On each appearance it selects bottom menu index 2 when the
 * view model's Preferidas is true, otherwise index 1.
 */
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreListPage : ContentPage
    {
        public StoreListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var vm = (StoreListPageViewModel)BindingContext;
            if (vm != null)
            {
                bottomMenu.SelectIndex(vm.Preferidas ? 2 : 1);
            }
        }
    }
}
