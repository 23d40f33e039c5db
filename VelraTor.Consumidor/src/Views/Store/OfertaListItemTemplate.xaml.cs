/*
 * Row view for one offer in the store details list. Its image and like taps send the row's Oferta
 * to commands on the StoreDetailsPageViewModel, which it takes from the current StoreDetailsPage.
 */
using System;
using Prism.Commands;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views.Store
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfertaListItemTemplate : ContentView
    {
        public OfertaListItemTemplate()
        {
            InitializeComponent();

            // Depends on StoreDetailsPage.Instance being set and bound when the row is created.
            ViewModel = (StoreDetailsPageViewModel)StoreDetailsPage.Instance.BindingContext;
        }

        public StoreDetailsPageViewModel ViewModel { get; private set; }

        private void Like_Tapped(object sender, EventArgs e)
        {
            // The row's binding context is the Oferta that the template selector matched, so this
            // cast assumes the row is only used for offers.
            var oferta = (Oferta)BindingContext;
            ViewModel.LikeOfferCommand.Execute(oferta);
        }

        private void Image_Tapped(object sender, EventArgs e)
        {
            var oferta = (Oferta)BindingContext;
            ViewModel.ViewOfferCommand.Execute(oferta);
        }
    }
}
