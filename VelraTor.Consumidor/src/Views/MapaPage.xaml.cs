/*
 * Map page that listens, only while on screen, for the store-address-loaded event and shows the
 * store as a pin. The map is centred on the pin with a 150 m radius. A null store leaves the map
 * unchanged, while a store lacking either coordinate hides the map.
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
    public partial class MapaPage : ContentPage
    {
        private IEventAggregator _eventAggregator;

        public MapaPage()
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
            // Assumes OnAppearing ran first; the aggregator is nulled here and resolved again on
            // each appearance.
            _eventAggregator.GetEvent<EnderecoLojaCarregado>().Unsubscribe(OnEnderecoLojaCarregado);
            _eventAggregator = null;
        }

        private void OnEnderecoLojaCarregado(Empresa empresa)
        {
            if (empresa == null)
                return;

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

                Mapa.Pins.Add(pin);

                // A 150 m radius frames roughly 300 m across, centred on the store pin.
                var region = MapSpan.FromCenterAndRadius(position, Distance.FromMeters(150));
                Mapa.MoveToRegion(region);
            }
            else
            {
                this.Mapa.IsVisible = false;
            }
        }
    }
}
