/*
 * Coupon detail page that listens, only while on screen, for the store-address-loaded event and
 * shows the store on a map. The map gets a pin at the store's coordinates and is zoomed to a 150 m
 * radius around it. It is hidden when the store is null or either coordinate is missing.
 * Subscribing happens in OnAppearing and unsubscribing in OnDisappearing, so events published
 * while the page is off screen are not handled here.
 */
using Prism.Events;
using Prism.Ioc;
using VelraTor.Consumidor.Events;
using VelraTor.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class CupomDetailPage : ContentPage
    {
        private IEventAggregator _eventAggregator;

        public CupomDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _eventAggregator = App.Instance.Container.Resolve<IEventAggregator>();
            _eventAggregator.GetEvent<EnderecoLojaCarregado>().Subscribe(OnEnderecoLojaCarregado);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Depends on OnAppearing having resolved the aggregator; nulling it means each
            // appearance resolves it again.
            _eventAggregator.GetEvent<EnderecoLojaCarregado>().Unsubscribe(OnEnderecoLojaCarregado);
            _eventAggregator = null;
        }

        private void OnEnderecoLojaCarregado(Empresa empresa)
        {
            if (empresa == null)
            {
                StoreMap.IsVisible = false;
                return;
            }

            if (empresa.Latitude.HasValue && empresa.Longitude.HasValue)
            {
                var position = new Position(empresa.Latitude.Value, empresa.Longitude.Value);
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = empresa.Nome,
                    Address = $"{empresa.Endereco}, {empresa.EnderecoNum}"
                };

                StoreMap.Pins.Add(pin);

                StoreMap.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(150)));

                // Lays out the info view again after the map content changes.
                cupomInfoView.ForceLayout();
            }
            else
            {
                StoreMap.IsVisible = false;
            }
        }
    }
}
