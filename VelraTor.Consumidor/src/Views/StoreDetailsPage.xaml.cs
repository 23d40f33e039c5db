/*
 * Code-behind for the store details page. It publishes itself through a static Instance property
 * so the row templates can reach its view model. While the page is visible, it wires list events
 * to clear the selection and to request more items, and it highlights the bottom menu entry that
 * matches the Preferidas flag.
 */
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreDetailsPage : ContentPage
    {
        /// <summary>
        /// Holds the last constructed page, which LocationTemplate and OfertaListItemTemplate read
        /// when they are created.
        /// </summary>
        public static StoreDetailsPage Instance { get; private set; }

        public StoreDetailsPage()
        {
            InitializeComponent();
            Instance = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The handlers are attached here and removed in OnDisappearing, so they are never
            // added twice when the page reappears.
            ListView.ItemTapped += ListView_ItemTapped;
            ListView.ItemAppearing += ListView_ItemAppearing;

            var vm = (StoreDetailsPageViewModel)BindingContext;
            if (vm != null)
            {
                // Bottom menu index 2 is selected when Preferidas is true, otherwise index 1.
                bottomMenu.SelectIndex(vm.Preferidas ? 2 : 1);
            }
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var vm = (StoreDetailsPageViewModel)BindingContext;
            // Every item that scrolls into view is passed to the command, and the null-conditional
            // lets the view model leave LoadMoreCommand unset.
            vm.LoadMoreCommand?.Execute(e.Item);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ListView.ItemTapped -= ListView_ItemTapped;
            ListView.ItemAppearing -= ListView_ItemAppearing;
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted.
            ListView.SelectedItem = null;
        }
    }
}
