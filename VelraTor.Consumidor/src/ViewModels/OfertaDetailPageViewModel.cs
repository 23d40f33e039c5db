/*
 * Drives the offer detail page. OnNavigatedTo reads its parameters, loads the offer together with
 * its company, and then loads up to five recent comments. Commands like or unlike the offer,
 * expand or collapse the description, and open the comments, the image gallery or the store pages.
 * Getting the offer checks for an existing coupon: without one, a modal share dialog opens; with
 * one, the coupon page opens. A later navigation carrying "shared" generates a coupon for the
 * offer already loaded, and one carrying "isBack" keeps the current data without reloading. Loads
 * and coupon actions return early while IsBusy is set, so they do not overlap.
 */
using FFImageLoading;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelraTor.Core.Models;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class OfertaDetailPageViewModel : ViewModelBase, INavigatedAware, IDestructible
    {
        private IOfertaService _ofertaService;
        private ICupomService _cupomService;
        private IComentarioService _comentarioService;

        /// <summary>
        /// Received under "searchFilter" and handed back under "filter" when leaving. It stays null
        /// if no filter was ever passed.
        /// </summary>
        private OfertaSearchParam _searchFilter;

        private string _ofertaDesc;
        private Oferta _oferta;
        private IList<Comentario> _comentarios;
        private bool _loadingComments;
        private bool _hasComments;
        /// <summary>
        /// Holds display text such as "(12) Comentários", built in CarregarComentarios.
        /// </summary>
        private string _totalComentarios;
        private bool _temEstoque;

        public OfertaDetailPageViewModel(INavigationService navigationService,
                                         IPageDialogService pageDialogService,
                                         IOfertaService ofertaService,
                                         ICupomService cupomService,
                                         IComentarioService comentarioService)
                  : base(navigationService, pageDialogService)
        {
            _ofertaService = ofertaService;
            _cupomService = cupomService;
            _comentarioService = comentarioService;

            LikeCommand = new DelegateCommand(ExecuteLike);
            ToggleDescCommand = new DelegateCommand(ExecuteToggleDesc);
            CommentCommand = new DelegateCommand(ExecuteComment);
            ViewGalleryCommand = new DelegateCommand(ExecuteViewGallery);
            GetOfferCommand = new DelegateCommand(ExecuteGetOffer);
            ViewStoreOffersCommand = new DelegateCommand<object>(ExecuteViewStoreOffers);
            ViewStoreMapCommand = new DelegateCommand<object>(ExecuteViewStoreMap);
        }

        #region Commands
        /// <summary>
        /// The id from the command parameter is passed unchanged as "storeId".
        /// </summary>
        private async void ExecuteViewStoreOffers(object id)
        {
            var p = new NavigationParameters();
            p.Add("storeId", id);
            await NavigationService.NavigateAsync("StoreDetailsPage", p);
        }

        /// <summary>
        /// Goes to the same page as ExecuteViewStoreOffers and also adds a "tab" value of 4 for
        /// StoreDetailsPage to read.
        /// </summary>
        private async void ExecuteViewStoreMap(object id)
        {
            var p = new NavigationParameters();
            p.Add("storeId", id);
            p.Add("tab", 4);
            await NavigationService.NavigateAsync("StoreDetailsPage", p);
        }

        public DelegateCommand LikeCommand { get; private set; }
        public DelegateCommand ToggleDescCommand { get; private set; }
        public DelegateCommand CommentCommand { get; private set; }
        public DelegateCommand ViewGalleryCommand { get; private set; }
        public DelegateCommand GetOfferCommand { get; private set; }
        public DelegateCommand<object> ViewStoreOffersCommand { get; private set; }
        public DelegateCommand<object> ViewStoreMapCommand { get; private set; }
        #endregion

        #region Properties
        public string OfertaDesc
        {
            get { return _ofertaDesc; }
            set { SetProperty(ref _ofertaDesc, value); }
        }

        /// <summary>
        /// Starts as "Mais..." to match the truncated description set after loading.
        /// ExecuteToggleDesc checks for "Mais" in this text to decide which way to toggle.
        /// </summary>
        private string _ofertaDescToggle = "Mais...";
        public string OfertaDescToggle
        {
            get { return _ofertaDescToggle; }
            set { SetProperty(ref _ofertaDescToggle, value); }
        }

        public Oferta Oferta
        {
            get { return _oferta; }
            set
            {
                SetProperty(ref _oferta, value);
            }
        }

        /// <summary>
        /// True by default. It is cleared only when the "hideStoreDetails" key is present, whatever
        /// its value.
        /// </summary>
        private bool _displayStoreDetails = true;
        public bool DisplayStoreDetails
        {
            get { return _displayStoreDetails; }
            set { SetProperty(ref _displayStoreDetails, value); }
        }

        public IList<Comentario> Comentarios
        {
            get { return _comentarios; }
            set { SetProperty(ref _comentarios, value); }
        }

        public bool LoadingComments
        {
            get { return _loadingComments; }
            set { SetProperty(ref _loadingComments, value); }
        }

        public bool HasComments
        {
            get { return _hasComments; }
            set { SetProperty(ref _hasComments, value); }
        }

        public string TotalComentarios
        {
            get { return _totalComentarios; }
            set { SetProperty(ref _totalComentarios, value); }
        }

        public bool TemEstoque
        {
            get { return _temEstoque; }
            set { SetProperty(ref _temEstoque, value); }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The coupon service returns null when the user has no coupon for this offer. In that case
        /// the modal share dialog opens with the offer; otherwise the coupon page opens. Any
        /// exception shows one fixed message, and the finally block always releases the busy state.
        /// </summary>
        private async void ExecuteGetOffer()
        {
            if (IsBusy) return;

            Busy();

            try
            {
                var cupom = await _cupomService.Carregar(Oferta.ID);

                if (cupom == null)
                {
                    var p = new NavigationParameters();
                    p.Add("oferta", Oferta);
                    await NavigationService.NavigateAsync("OfertaShareDialog", p, useModalNavigation: true);
                }
                else
                {
                    await VerCupom(cupom);
                }
            }
            catch (Exception)
            {
                await ShowError("Não foi possível verificar o cupom para a oferta.");
            }
            finally
            {
                NotBusy();
            }
        }

        /// <summary>
        /// Navigation happens only when the offer has images. With none, the command just sets and
        /// clears busy.
        /// </summary>
        private async void ExecuteViewGallery()
        {
            if (IsBusy) return;

            Busy();

            if (Oferta.Imagens.Any())
            {
                var p = new NavigationParameters();
                p.Add("oferta", Oferta);
                await NavigationService.NavigateAsync("OfertaImagesPage", p, useModalNavigation: true);
            }

            NotBusy();
        }

        /// <summary>
        /// The service returns the new like count, which replaces Curtidas. Curtiu is flipped only
        /// after the call returns, so on an exception both values stay as they were. For example,
        /// with Curtiu false and 10 likes, Like returns the updated count, Curtidas takes that
        /// value and Curtiu becomes true.
        /// </summary>
        private async void ExecuteLike()
        {
            try
            {
                if (Oferta.Curtiu)
                {
                    Oferta.Curtidas = await _ofertaService.Dislike(Oferta.ID);
                    Oferta.Curtiu = false;
                }
                else
                {
                    Oferta.Curtidas = await _ofertaService.Like(Oferta.ID);
                    Oferta.Curtiu = true;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await ShowError();
            }
        }

        /// <summary>
        /// Switches between the full description and the first 130 characters. For example,
        /// "Mais..." changes to "Menos..." with the full text, and pressing again restores
        /// "Mais..." with Truncate(130).
        /// </summary>
        private void ExecuteToggleDesc()
        {
            if (OfertaDescToggle.Contains("Mais"))
            {
                OfertaDescToggle = "Menos...";
                OfertaDesc = Oferta.Descricao;
            }
            else
            {
                OfertaDescToggle = "Mais...";
                OfertaDesc = Oferta.Descricao.Truncate(130);
            }
        }

        private async void ExecuteComment()
        {
            var p = new NavigationParameters();
            p.Add("ofertaId", Oferta.ID);
            await NavigationService.NavigateAsync("ComentariosPage", p);
        }
        #endregion

        #region INavigatedAware
        /// <summary>
        /// When the offer is loaded, its company id is added as "storeId". The search filter is
        /// added as "filter" when one exists. These let the page being navigated to restore its
        /// state.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (Oferta != null)
            {
                parameters.Add("storeId", Oferta.Empresa.ID);
            }

            if (_searchFilter != null)
            {
                parameters.Add("filter", _searchFilter);
            }
        }

        /// <summary>
        /// The order of checks matters. searchFilter and hideStoreDetails are applied on every
        /// arrival. "shared" generates a coupon for the Oferta already loaded and stops. "isBack"
        /// stops and keeps the loaded data. Only otherwise is "ofertaId" read and the offer and its
        /// comments loaded.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("searchFilter"))
            {
                _searchFilter = parameters.GetValue<OfertaSearchParam>("searchFilter");
            }

            if (parameters.ContainsKey("hideStoreDetails"))
            {
                DisplayStoreDetails = false;
            }

            if (parameters.ContainsKey("shared"))
            {
                await GerarCupom(Oferta.ID);
                return;
            }

            if (parameters.ContainsKey("isBack"))
            {
                return;
            }

            // The cast needs "ofertaId" to be present and to hold a boxed int. A missing key or
            // another type throws here.
            var ofertaId = (int)parameters["ofertaId"];
            await CarregarDadosOferta(ofertaId);

            // Comments are requested only when the offer was found.
            if (Oferta != null)
            {
                await CarregarComentarios();
            }
        }
        #endregion

        /// <summary>
        /// A null result shows a "not found" alert and goes back. Otherwise the description is
        /// truncated to 130 characters, and TemEstoque is true only when QtdeDisponivel is above 0,
        /// so a quantity of 0 gives false. An APIValidationException shows its own message to the
        /// user, while other errors are tracked and shown as a generic error.
        /// </summary>
        private async Task CarregarDadosOferta(int ofertaId)
        {
            if (IsBusy) return;

            Busy();

            try
            {
                Oferta = await _ofertaService.CarregarComEmpresa(ofertaId);

                if (Oferta == null)
                {
                    await PageDialogService.DisplayAlertAsync("Não encontrada", "A oferta acessada não está mais disponível.", "OK");
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    OfertaDesc = Oferta.Descricao?.Truncate(130);
                    TemEstoque = Oferta?.QtdeDisponivel > 0;
                }
            }
            catch (APIValidationException ex)
            {
                Log(ex.Message, nameof(CarregarDadosOferta));
                await ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Log(ex.Message, nameof(CarregarDadosOferta));
                await ShowError();
            }
            finally
            {
                NotBusy();
            }
        }

        /// <summary>
        /// Asks the service to create a coupon, attaches the currently loaded Oferta to it and
        /// opens the coupon page. Errors are handled as in CarregarDadosOferta.
        /// </summary>
        private async Task GerarCupom(int ofertaId)
        {
            if (IsBusy) return;

            Busy();

            try
            {
                var cupom = await _cupomService.Gerar(ofertaId);
                cupom.Oferta = Oferta;
                await VerCupom(cupom);
            }
            catch (APIValidationException ex)
            {
                Log(ex.Message, nameof(GerarCupom));
                await ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Log(ex.Message, nameof(GerarCupom));
                await ShowError();
            }
            finally
            {
                NotBusy();
            }
        }

        /// <summary>
        /// Requests the first page of recent comments: Item1 is the total count and Item2 the list,
        /// of which the first five are kept. For example, a total of 12 with 20 items shows 5
        /// comments, TotalComentarios "(12) Comentários" and HasComments true. LoadingComments is
        /// reset in finally whether or not the call fails.
        /// </summary>
        private async Task CarregarComentarios()
        {
            LoadingComments = true;

            try
            {
                var comentarios = await _comentarioService.CarregarRecentes(Oferta.ID, 1);
                Comentarios = comentarios.Item2.Take(5).ToList();
                TotalComentarios = $"({comentarios.Item1}) Comentários";
                HasComments = Comentarios.Any();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                await ShowError("Não foi possível carregar os comentários");
            }
            finally
            {
                LoadingComments = false;
            }
        }

        /// <summary>
        /// Passes both the coupon and the current Oferta to CupomDetailPage. It returns the
        /// navigation task for the caller to await.
        /// </summary>
        private Task VerCupom(Cupom cupom)
        {
            var p = new NavigationParameters();
            p.Add("cupom", cupom);
            p.Add("oferta", Oferta);
            return NavigationService.NavigateAsync("CupomDetailPage", p);
        }

        /// <summary>
        /// Releases the services, the commands, the offer and the comments. It then clears the
        /// FFImageLoading memory cache and forces a full blocking collection so the memory held by
        /// decoded images can be reclaimed.
        /// </summary>
        public void Destroy()
        {
            _ofertaService = null;
            _cupomService = null;
            _comentarioService = null;

            LikeCommand = null;
            ToggleDescCommand = null;
            CommentCommand = null;
            ViewGalleryCommand = null;
            GetOfferCommand = null;
            ViewStoreOffersCommand = null;
            ViewStoreMapCommand = null;

            _oferta = null;
            _comentarios = null;

            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
