/*
 * Shows a single coupon with its offer, the store's address and phones, and actions to share it,
 * see the store's offers or open all offers. OnNavigatedTo gets the coupon in one of two ways: it
 * loads both offer and coupon from an "oferta_id" parameter, or it takes a Cupom object passed
 * under "cupom". CarregarDadosOferta then reloads the offer with its store, fills the address and
 * contact texts, and publishes EnderecoLojaCarregado with that store. The validity and code texts
 * are set last, from the coupon. A string "filter" parameter is remembered and handed back, with
 * the offer id, when the user navigates away.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Core.Models;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class CupomDetailPageViewModel : ViewModelBase, INavigatedAware
    {
        private readonly IOfertaService _ofertaService;
        private readonly IEventAggregator _eventAggregator;

        private Cupom _cupom;
        private Oferta _oferta;
        private string _cupomValidadeText;
        private string _cupomCodigoText;
        private string _endereco1Text;
        private string _endereco2Text;
        private string _endereco3Text;
        private string _contatoText;
        /// <summary>
        /// The tab of the coupon list this page came from, returned in OnNavigatedFrom so the list
        /// can restore it.
        /// </summary>
        private string _listFilter;

        public DelegateCommand ShareCommand { get; private set; }
        public DelegateCommand ViewStoreOffersCommand { get; private set; }
        public DelegateCommand ViewAllOffersCommand { get; private set; }

        public CupomDetailPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IOfertaService ofertaService, IEventAggregator eventAggregator) :
            base(navigationService, pageDialogService)
        {
            _ofertaService = ofertaService;
            _eventAggregator = eventAggregator;

            ShareCommand = new DelegateCommand(ExecuteShare);            
            ViewStoreOffersCommand = new DelegateCommand(ExecuteViewStoreOffers);
            ViewAllOffersCommand = new DelegateCommand(ExecuteViewAllOffers);
        }

        public Cupom Cupom
        {
            get => _cupom;
            set => SetProperty(ref _cupom, value);
        }

        public Oferta Oferta
        {
            get => _oferta;
            set => SetProperty(ref _oferta, value);
        }

        public string CupomValidadeText
        {
            get => _cupomValidadeText;
            set => SetProperty(ref _cupomValidadeText, value);
        }

        public string CupomCodigoText
        {
            get => _cupomCodigoText;
            set => SetProperty(ref _cupomCodigoText, value);
        }

        public string Endereco1Text
        {
            get => _endereco1Text;
            set => SetProperty(ref _endereco1Text, value);
        }

        public string Endereco2Text
        {
            get => _endereco2Text;
            set => SetProperty(ref _endereco2Text, value);
        }

        public string Endereco3Text
        {
            get => _endereco3Text;
            set => SetProperty(ref _endereco3Text, value);
        }

        public string ContatoText
        {
            get => _contatoText;
            set => SetProperty(ref _contatoText, value);
        }

        private async void ExecuteViewAllOffers()
        {
            await NavAsyncAndReset(App.OfertasUrl);
        }
        
        private async void ExecuteViewStoreOffers()
        {
            // The store id is read from the coupon's own offer, Cupom.Oferta.Empresa.
            var p = new NavigationParameters
            {
                { "storeId", Cupom.Oferta.Empresa.ID }
            };

            await NavigationService.NavigateAsync("StoreDetailsPage", p);            
        }

        private async void ExecuteShare()
        {
            await ShareHelper.ShareOferta(Oferta);
        }

        /// <summary>
        /// Adds "ofertaId" and the list tab for the page being returned to, each only when it is
        /// known.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (Oferta != null)
            {
                parameters.Add("ofertaId", Oferta.ID);
            }

            if (_listFilter != null)
            {
                parameters.Add("filter", _listFilter);
            }
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from another page keeps what is already shown instead of reloading it.
            if (parameters.ContainsKey("isBack"))
            {
                return;
            }
                
            // Only the coupon list's tab: the offer page sends its search criteria under "filter" too.
            if (parameters["filter"] is string)
            {
                _listFilter = parameters["filter"].ToString();
            }

            // This path loads the offer and its coupon by the same id. ICupomService is resolved
            // from the app container rather than injected.
            if (parameters.ContainsKey("oferta_id"))
            {
                var ofertaId = Convert.ToInt32(parameters["oferta_id"]);
                try
                {
                    Oferta = await this._ofertaService.Carregar(ofertaId);
                    Cupom = await App.Instance.Container.Resolve<ICupomService>().Carregar(ofertaId);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    Log(ex.Message, "OnNavigatedTo");
                    await ShowError("Não foi possível obter os dados da oferta");
                    // Returns before CarregarDadosOferta, so no other text on the page is filled.
                    return;
                }
            }
            else
            {
                // Otherwise the coupon object passed in is used directly, and the cast expects a
                // Cupom under "cupom".
                Cupom = (Cupom)parameters["cupom"];
            }

            // Both paths then load the offer with its store, for the address, phones and map.
            await CarregarDadosOferta();

            // Runs even when CarregarDadosOferta failed, because that method handles its own
            // errors; these two texts need only Cupom.
            CupomValidadeText = $"Validade deste cupom: {Cupom.CreatedAt:dd/MM/yyyy} a {Cupom.ExpiresAt:dd/MM/yyyy}";
            CupomCodigoText = $"Cód: {Cupom.Codigo.ToUpper()}";
        }

        private async Task CarregarDadosOferta()
        {
            try
            {
                // Replaces Oferta with a version that includes the store. The address and contact
                // texts read Oferta.Empresa, so they must come after this load.
                Oferta = await _ofertaService.CarregarComEmpresa(Cupom.Oferta.ID);
                FormatarEndereco();
                FormatarContato();
                // Published after formatting, with the same store object the texts were built
                // from.
                _eventAggregator.GetEvent<EnderecoLojaCarregado>().Publish(Oferta.Empresa);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Log(ex.Message, "CarregarDadosOferta");
                await ShowError("Não foi possível obter os dados da oferta");
            }
        }

        private void FormatarContato()
        {
            // Telefone1 always appears. Telefone2 is joined with " / " only when non-empty, e.g.
            // "Tel: 1111 / 2222".
            var telefones = $"Tel: {Oferta.Empresa.Telefone1}";
            if (!string.IsNullOrEmpty(Oferta.Empresa.Telefone2))
            {
                telefones += $" / {Oferta.Empresa.Telefone2}";
            }

            ContatoText = telefones;
        }

        private void FormatarEndereco()
        {
            // Builds the street line from Endereco, then ", number" and ", district" when present,
            // e.g. "Rua A, 10, Centro". An empty part is simply left out.
            var endereco2 = Oferta.Empresa.Endereco;
            if (!string.IsNullOrEmpty(Oferta.Empresa.EnderecoNum))
            {
                endereco2 += $", {Oferta.Empresa.EnderecoNum}";
            }
            if (!string.IsNullOrEmpty(Oferta.Empresa.Bairro))
            {
                endereco2 += $", {Oferta.Empresa.Bairro}";
            }

            // Builds the city line as "Cidade/Estado", or the city alone when there is no state.
            var endereco3 = Oferta.Empresa.Cidade;
            if (!string.IsNullOrEmpty(Oferta.Empresa.Estado))
            {
                endereco3 += $"/{Oferta.Empresa.Estado}";
            }

            // Complemento goes on the first line as given, even when it is empty.
            Endereco1Text = Oferta.Empresa.Complemento;
            Endereco2Text = endereco2;
            Endereco3Text = endereco3;
        }
    }
}
