/*
 * Drives the store details page: a header with counters, tab colours and follow state above one
 * shared Items list. That list shows offers, followers, an about card or a location card,
 * depending on the tab. OnNavigatedTo reads the navigation parameters, loads the store details and
 * the follow state in parallel, then subscribes to OnTabChanged and selects the first tab; the
 * handler swaps RefreshCommand and LoadMoreCommand for that tab and runs the refresh. Offer and
 * follower loads share the IsRefreshing guard and check CurrentIndex after each await, so rows
 * arriving after a tab switch are dropped. OnNavigatedFrom unsubscribes and hands back the
 * "isBack" and "fav" flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

using VelraTor.Controls;
using VelraTor.Core;
using VelraTor.Core.Models;
using VelraTor.Core.Services;
using VelraTor.Consumidor.Views.Store;
using Microsoft.AppCenter.Crashes;

namespace VelraTor.Consumidor.ViewModels
{
    public class StoreDetailsPageViewModel : StoreHeaderViewModel, INavigatedAware
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IOfertaService _ofertaService;
        private readonly ISeguidorService _seguidorService;
        private readonly IEmpresaService _empresaService;

        /// <summary>
        /// True only while ViewOffer is leaving for an offer page, so OnNavigatedFrom skips
        /// "isBack"; OnNavigatedTo clears it on every arrival.
        /// </summary>
        private bool _navForward = false;
        private int _storeId;
        /// <summary>
        /// Shared by ExecuteViewMapCommand and LikeOffer: while either one runs, the other returns
        /// at once.
        /// </summary>
        private bool _isProcessing;
        private Empresa _store;

        /// <summary>
        /// 1-based number of the follower page last requested. LoadMoreFollowers steps it forward
        /// before a request and back after a failure.
        /// </summary>
        private int _followersPage = 1;
        private bool _isRefreshing = false;
        private bool _canRefresh = false;
        private bool _canLoadMore;
        private bool _isFollowing;
        private DelegateCommand _followStoreCommand;
        private DelegateCommand _shareStoreCommand;
        /// <summary>
        /// Reused for every offer request; its Page and StoreId fields are changed in place rather
        /// than rebuilt.
        /// </summary>
        private readonly OfertaSearchParam _offerSearchParams = new OfertaSearchParam();

        public StoreDetailsPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IEmpresaService empresaService,
            IOfertaService ofertaService,
            ISeguidorService seguidorService
            )
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _ofertaService = ofertaService;
            _seguidorService = seguidorService;
            _empresaService = empresaService;
        }

        public Empresa Store
        {
            get => _store;
            set => SetProperty(ref _store, value);
        }

        /// <summary>
        /// Set from "fav" on arrival and handed back on leaving, so the store list comes back in
        /// the same mode.
        /// </summary>
        public bool Preferidas { get; private set; }

        /// <summary>
        /// Holds whatever the current tab shows, hence the object element type: offer rows,
        /// follower rows, or a single about or location item.
        /// </summary>
        private ObservableRangeCollection<object> _items = new ObservableRangeCollection<object>();
        public ObservableRangeCollection<object> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool CanRefresh
        {
            get => _canRefresh;
            set => SetProperty(ref _canRefresh, value);
        }

        public bool CanLoadMore
        {
            get => _canLoadMore;
            set => SetProperty(ref _canLoadMore, value);
        }

        /// <summary>
        /// Replaced on every tab change. It is a plain auto-property, so the tab handler raises its
        /// change notification itself.
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand<object> LoadMoreCommand { get; private set; }

        // Store details

        public bool IsFollowing
        {
            get => _isFollowing;
            set => SetProperty(ref _isFollowing, value);
        }

        public DelegateCommand FollowStoreCommand => _followStoreCommand ?? (_followStoreCommand = new DelegateCommand(ExecuteFollowStore));

        /// <summary>
        /// Calls Follow or Unfollow depending on the current IsFollowing and flips the flag only
        /// after the call returns. A failure leaves the follow state unchanged and shows an alert.
        /// </summary>
        private async void ExecuteFollowStore()
        {
            try
            {
                if (!IsFollowing)
                {
                    await _empresaService.Follow(Store.ID);
                }
                else
                {
                    await _empresaService.Unfollow(Store.ID);
                }

                IsFollowing = !IsFollowing;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await ShowErrorAndLog(null, ex.Message);
            }
        }

        public DelegateCommand ShareStoreCommand => _shareStoreCommand ?? (_shareStoreCommand = new DelegateCommand(ShareStore));

        private async void ShareStore()
        {
            await ShareHelper.ShareStore(Store);
        }

        /// <summary>
        /// Removing the handler matters because OnNavigatedTo adds it again on each arrival;
        /// without this, every tab change after a return would run the refresh twice.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            OnTabChanged -= StoreDetailsPageViewModel_OnTabChanged;

            // "isBack" and "fav" go to the page being navigated to, which is usually the previous
            // one.
            if (!_navForward) parameters.Add("isBack", true);
            if (Preferidas) parameters.Add("fav", true);
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            _navForward = false;
            // The store list sends "fav" (true for the favourites list).
            Preferidas = parameters.GetValue<bool>("fav");
            // Without "tab" the page opens on tab 1, the offers. The value goes through ToString
            // and is parsed later by SetActiveIndex.
            var tabIndex = parameters.ContainsKey("tab") ? parameters["tab"].ToString() : "1";
            _storeId = Convert.ToInt32(parameters["storeId"]);

            // Both requests run at once. Each catches its own errors, so WhenAll does not throw
            // and the tabs are still set up if one request fails.
            await Task.WhenAll(new[] {
                GetStoreInfo(_storeId),
                CheckFollowing()
            });

            _offerSearchParams.StoreId = _storeId;
            // Must come before SetActiveIndex, because that call raises the event that starts the
            // first load of the chosen tab.
            OnTabChanged += StoreDetailsPageViewModel_OnTabChanged;
            SetActiveIndex(tabIndex);
        }

        private async Task CheckFollowing()
        {
            try
            {
                var isFollowing = await _empresaService.Following(_storeId);
                // The assignment is queued to the UI thread, so the new value may appear shortly
                // after this method has returned.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsFollowing = isFollowing;
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Fills the header from one details call: the store, its offer count, and the follower
        /// count formatted by FormatFollowersCounter. On failure an alert is shown and Store keeps
        /// its previous value.
        /// </summary>
        private async Task GetStoreInfo(int storeId)
        {
            try
            {
                var details = await _empresaService.CarregarDetalhes(storeId);
                Store = details.Empresa;
                Offers = details.Ofertas;
                Followers = FormatFollowersCounter(details.Seguidores);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await ShowErrorAndLog(null, ex.Message);
            }
        }

        /// <summary>
        /// Tabs are numbered 1 offers, 2 followers, 3 about and 4 location. Only the first two page
        /// through results, so only they get a LoadMoreCommand and reset their page number to 1 on
        /// each switch.
        /// </summary>
        private void StoreDetailsPageViewModel_OnTabChanged(object sender, TabChangedEventArgs e)
        {
            switch (e.TabIndex)
            {
                case 1:
                    RefreshCommand = new DelegateCommand(LoadOffers);
                    LoadMoreCommand = new DelegateCommand<object>(LoadMoreOffers);
                    CanRefresh = true;
                    CanLoadMore = true;
                    _offerSearchParams.Page = 1;
                    _offerSearchParams.StoreId = _storeId;
                    break;
                case 2:
                    RefreshCommand = new DelegateCommand(LoadFollowers);
                    LoadMoreCommand = new DelegateCommand<object>(LoadMoreFollowers);
                    CanRefresh = true;
                    CanLoadMore = true;
                    _followersPage = 1;
                    break;
                case 3:
                    RefreshCommand = new DelegateCommand(LoadStoreDetails);
                    LoadMoreCommand = null;
                    CanRefresh = false;
                    CanLoadMore = false;
                    break;
                case 4:
                    RefreshCommand = new DelegateCommand(LoadStoreLocation);
                    LoadMoreCommand = null;
                    CanRefresh = false;
                    CanLoadMore = false;
                    break;

            }
            // A load of the tab left may still be running: the new tab's load does not wait for
            // it, and the rows it brings are dropped.
            IsRefreshing = false;
            // Bindings see the new command only through this notification, because the property
            // setter raises none.
            RaisePropertyChanged(nameof(RefreshCommand));
            // Runs the new tab's load at once, so every switch reloads that tab from its first
            // page.
            RefreshCommand.Execute();
        }

        /// <summary>
        /// Shows an "Ops" alert with the given message, or a default Portuguese failure text when
        /// message is null.
        /// </summary>
        public async Task ShowErrorAndLog(string message, string error)
        {
            await _pageDialogService.DisplayAlertAsync("Ops", message ?? "Não foi possível completar a operação.", "OK");
        }
        
        /// <summary>
        /// Replaces the list with a single location card bound to the already loaded Store.
        /// </summary>
        private void LoadStoreLocation()
        {
            Items.Clear();
            Items.Add(new LocationListItemType() { Store = Store });
        }

        // Command View Map
        public DelegateCommand ViewMapCommand => _viewMapCommand ?? (_viewMapCommand = new DelegateCommand(ExecuteViewMapCommand));
        private DelegateCommand _viewMapCommand;

        /// <summary>
        /// _isProcessing makes a second tap return while the map page is opening. The store object
        /// itself is passed as the "store" parameter.
        /// </summary>
        async void ExecuteViewMapCommand()
        {
            if (_isProcessing)
                return;

            _isProcessing = true;

            var nav = new NavigationParameters();
            nav.Add("store", Store);
            await _navigationService.NavigateAsync("MapaPage", nav, true);

            _isProcessing = false;
        }

        /// <summary>
        /// Replaces the list with a single about card for the loaded Store.
        /// </summary>
        private void LoadStoreDetails()
        {
            Items.Clear();
            Items.Add(new AboutListItemType() { Store = Store });
        }

        /// <summary>
        /// Reloads followers from page 1. The header counter is updated from result.Total before
        /// the tab check, so it stays current even when the rows are dropped because the user moved
        /// to another tab.
        /// </summary>
        private async void LoadFollowers()
        {
            if (IsRefreshing)
                return;

            IsRefreshing = true;

            try
            {
                _followersPage = 1;

                var result = await _seguidorService.CarregarPaginado(_storeId, _followersPage);
                Followers = FormatFollowersCounter(result.Total);

                if (CurrentIndex != 2) return;

                Items.Clear();
                Items.AddRange(result.Data);
                // Example: CurrentPage 1 of LastPage 3 gives true; on page 3 of 3 it gives false,
                // and scrolling stops asking for more.
                CanLoadMore = result.CurrentPage < result.LastPage;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await ShowErrorAndLog(null, e.Message);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Formatar contador de seguidores
        /// 999 = 999
        /// 1500 = 1.5K
        /// 1500000 = 1.5M
        /// </summary>
        /// <param name="total"></param>
        /// <returns></returns>
        private string FormatFollowersCounter(int total)
        {
            // The int total is compared with and divided by floats. N1 follows the current
            // culture, so 1500 / 1000f = 1.5 shows as "1,5K" where the decimal separator is a
            // comma.
            var million = 1000000f;
            var thousand = 1000f;

            if (total >= million)
            {
                var val = total / million;
                return $"{val:N1}M";
            }

            if (total >= thousand)
            {
                var val = total / thousand;
                return $"{val:N1}K";
            }

            return $"{total}";
        }

        /// <summary>
        /// Fetches the next follower page when the view reports an item appearing. The guards allow
        /// only one load at a time and stop once the last page has arrived.
        /// </summary>
        private async void LoadMoreFollowers(object item)
        {
            if (IsRefreshing || !_canLoadMore)
                return;

            // Only the row that is currently last triggers paging; rows appearing higher up are
            // ignored.
            if (item != Items[Items.Count - 1])
                return;

            IsRefreshing = true;

            try
            {
                _followersPage += 1;

                var result = await _seguidorService.CarregarPaginado(_storeId, _followersPage);

                // Another tab's load now owns the list and IsRefreshing.
                if (CurrentIndex != 2) return;

                Items.AddRange(result.Data);
                // Becomes false on the last page. Switching back to this tab or pulling to refresh
                // sets it again.
                CanLoadMore = result.CurrentPage < result.LastPage;
            }
            catch (Exception e)
            {
                // The failed page is asked for again on the next scroll.
                _followersPage -= 1;
                Crashes.TrackError(e);
                await ShowErrorAndLog(null, e.Message);
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Reloads offers from page 1 with the shared search parameters. The header's offer count
        /// is updated from result.Total before the check that tab 1 is still shown.
        /// </summary>
        private async void LoadOffers()
        {
            if (IsRefreshing)
                return;

            IsRefreshing = true;

            try
            {
                _offerSearchParams.Page = 1;
                var result = await _ofertaService.CarregarPaginado(_offerSearchParams);
                Offers = result.Total;

                if (CurrentIndex != 1) return;

                Items.Clear();
                Items.AddRange(result.Data);
                CanLoadMore = result.CurrentPage < result.LastPage;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await ShowErrorAndLog(null, e.Message);
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Same paging scheme as LoadMoreFollowers, but the page number lives in
        /// _offerSearchParams.Page.
        /// </summary>
        private async void LoadMoreOffers(object item)
        {
            if (IsRefreshing || !_canLoadMore)
                return;

            if (item != Items[Items.Count - 1])
                return;

            IsRefreshing = true;

            try
            {
                _offerSearchParams.Page += 1;
                var result = await _ofertaService.CarregarPaginado(_offerSearchParams);

                // Another tab's load now owns the list and IsRefreshing.
                if (CurrentIndex != 1) return;

                Items.AddRange(result.Data);
                CanLoadMore = result.CurrentPage < result.LastPage;
            }
            catch (Exception e)
            {
                // The failed page is asked for again on the next scroll.
                _offerSearchParams.Page -= 1;
                Crashes.TrackError(e);
                await ShowErrorAndLog(null, e.Message);
            }

            IsRefreshing = false;
        }

        private DelegateCommand<Oferta> _likeOfferCommand;
        public DelegateCommand<Oferta> LikeOfferCommand => _likeOfferCommand ?? (_likeOfferCommand = new DelegateCommand<Oferta>(LikeOffer));

        /// <summary>
        /// Toggles the like according to item.Curtiu. The service returns the new like count, which
        /// is stored in Curtidas, and Curtiu is flipped only after that call succeeds.
        /// </summary>
        private async void LikeOffer(Oferta item)
        {
            if (_isProcessing)
                return;

            _isProcessing = true;

            try
            {
                if (item.Curtiu)
                {
                    item.Curtidas = await _ofertaService.Dislike(item.ID);
                    item.Curtiu = false;
                }
                else
                {
                    item.Curtidas = await _ofertaService.Like(item.ID);
                    item.Curtiu = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await ShowErrorAndLog("Não foi possível completar a operação.", ex.Message);
            }

            _isProcessing = false;
        }

        private DelegateCommand<Oferta> _viewOfferCommand;
        public DelegateCommand<Oferta> ViewOfferCommand => _viewOfferCommand ?? (_viewOfferCommand = new DelegateCommand<Oferta>(ViewOffer));

        /// <summary>
        /// Marks the navigation as forward so leaving this page does not send "isBack", and passes
        /// hideStoreDetails to the offer page.
        /// </summary>
        private async void ViewOffer(Oferta item)
        {
            _navForward = true;

            var nav = new NavigationParameters();
            nav.Add("ofertaId", item.ID);
            nav.Add("hideStoreDetails", true);
            await _navigationService.NavigateAsync("OfertaDetailPage", nav);
        }
    }
}
