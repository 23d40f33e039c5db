/*
 * Row view for the store location tab. It exposes the store details view model so the row's XAML
 * can bind to page-level commands.
 */
using VelraTor.Consumidor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views.Store
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationTemplate : ContentView
    {
        public StoreDetailsPageViewModel ViewModel { get; private set; }

        public LocationTemplate()
        {
            InitializeComponent();
            // Reads the most recently constructed StoreDetailsPage, so that page must exist and
            // have a StoreDetailsPageViewModel as its binding context before this row is created.
            ViewModel = (StoreDetailsPageViewModel)StoreDetailsPage.Instance.BindingContext;
        }
    }
}
