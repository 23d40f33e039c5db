/*
 * Code-behind for the offers list page. It connects the list view to the bound
 * OfertasPageViewModel and toggles an animated search bar. On each appearance it gives the view
 * model a callback that scrolls the list to a given Oferta, and on disappearance it removes that
 * callback. The search bar starts hidden on Android. The search button shows or hides it, and
 * hiding it clears any search that was applied.
 */
using System;
using Prism.Commands;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfertasPage : ContentPage
    {
        /// <summary>
        /// Cached view model. It is non-null only between OnAppearing and OnDisappearing, and that
        /// controls whether the scroll callback is hooked.
        /// </summary>
        private OfertasPageViewModel _vm;

        public OfertasPage()
        {
			InitializeComponent();

            // Select upoer tab
            bottomMenu.SelectTabOfertas();
        }

        protected override void OnAppearing()
        {
			base.OnAppearing();

            // Hook Scroll To do a importanted oferta
            if (_vm == null)
            {
                // If the binding context is not an OfertasPageViewModel yet, _vm stays null and
                // the hook is tried again on the next appearance.
                _vm = BindingContext as OfertasPageViewModel;
                if (_vm != null)
                {
                    _vm.ScrollTopLV = (Oferta item) =>
                    { 
                        ListView.ScrollTo(item, ScrollToPosition.Start, false);
                    };
                }
            }

            // Android search
            if (Device.RuntimePlatform == Device.Android)
            {
                // A zero-length scale to 0 collapses the bar at once, so the first ShowSearchBar
                // animates it from 0 up to 1.
                searchBar.ScaleTo(0, 0);
                searchBar.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unhook Scroll To do a importanted oferta
            if (_vm != null)
            {
                // Detaching the lambda means the view model no longer holds a reference to this
                // page's ListView after the page leaves the screen.
                _vm.ScrollTopLV = null;
                _vm = null;
            }
        }

        /// <summary>
        /// Toggles the search bar. Closing it with a non-empty LastSearch also calls ResetSearch,
        /// so the list returns to its unfiltered state.
        /// </summary>
        public void Handle_SearchClicked(object sender, System.EventArgs e)
        {
            // Animamos searbar para abri-lo e fecha-lo
            if (searchBar.IsVisible)
            {
                HideSearchBar();
                if (!string.IsNullOrEmpty(_vm.LastSearch))
                {
                    _vm.ResetSearch();
                }
            }
            else
            {
                ShowSearchBar();
            }
        }

        private void HideSearchBar()
        {
            searchBar.ScaleTo(0, 250);
            searchBar.IsVisible = false;
        }

        private void ShowSearchBar()
        {
            // The bar is made visible before Focus and the scale animation, so both act on a
            // visible control.
            searchBar.IsVisible = true;
            searchBar.Focus();
            searchBar.ScaleTo(1, 250);
        }
    }
}
