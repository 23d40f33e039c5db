/*
 * Shows a paged list of stores, either all stores or only favourites, chosen by the "fav"
 * navigation parameter. On each arrival, OnNavigatedTo sets the mode and title. For the full list
 * it first tries to get the device position, then runs a refresh that reloads page 1 with that
 * mode and position. Refresh is guarded by IsBusy and load-more by IsLoading, so the two can
 * overlap, and load-more checks the returned page number to drop stale pages. Items can be opened
 * in StoreDetailsPage or followed in place, and Destroy clears the image memory cache and forces a
 * garbage collection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using VelraTor.Consumidor.Events;
using VelraTor.Controls;
using VelraTor.Core;
using VelraTor.Core.Models;
using VelraTor.Core.Services;
using Microsoft.AppCenter.Crashes;

namespace VelraTor.Consumidor.ViewModels
{
    public class StoreListPageViewModel : ViewModelBase, INavigatedAware, IDestructible
    {
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand<EmpresaSeguindo> LoadMoreCommand { get; private set; }
        public DelegateCommand<EmpresaSeguindo> ViewItemCommand { get; private set; }
        public DelegateCommand<EmpresaSeguindo> FollowCommand { get; private set; }

        private readonly IEmpresaService _empresaService;

        /// <summary>
        /// 1-based number of the page last requested. Refresh resets it to 1; load-more moves it
        /// forward, or back after a failure.
        /// </summary>
        private int _page = 1;
        /// <summary>
        /// Updated from each page result, and false once the last page has been loaded.
        /// </summary>
        private bool _canLoadMore = true;
        private UserLocationService _userLocationService;

        public ObservableRangeCollection<EmpresaSeguindo> Items { get; private set; } = new ObservableRangeCollection<EmpresaSeguindo>();

        private bool _emptyResult;
        public bool EmptyResult
        {
            get => _emptyResult;
            set => SetProperty(ref _emptyResult, value);
        }
        private string _title = "Lojas";
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Sent with every page request and passed on in OnNavigatedFrom; reset from the "fav"
        /// parameter on each arrival.
        /// </summary>
        private bool _preferidas;

        public StoreListPageViewModel(
            ILoggerFacade logger,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IEmpresaService empresaService,
            UserLocationService userLocationService)
        : base(
            logger,
            navigationService,
            pageDialogService)
        {
            _empresaService = empresaService;
            _userLocationService = userLocationService;

            RefreshCommand = new DelegateCommand(
                async () => await ExecuteRefresh());

            LoadMoreCommand = new DelegateCommand<EmpresaSeguindo>(ExecuteLoadMore);
            ViewItemCommand = new DelegateCommand<EmpresaSeguindo>(ExecuteViewItem);
            FollowCommand = new DelegateCommand<EmpresaSeguindo>(ExecuteFollow);
        }

        /// <summary>
        /// Reloads from page 1 and replaces the list. A failed refresh shows an alert and leaves
        /// the previous Items and EmptyResult in place.
        /// </summary>
        private async Task ExecuteRefresh()
        {
            if (IsBusy)
                return;

            Busy();

            try
            {
                _page = 1;
                var result = await _empresaService.CarregarPaginadoAsync(_page, _preferidas, _userPosition);

                // Example: CurrentPage 1 of LastPage 1 gives false, so scrolling to the end asks
                // for nothing more.
                _canLoadMore = result.CurrentPage < result.LastPage;
                Items.Clear();
                Items.AddRange(result.Data);

                // True when the first page came back with no stores.
                EmptyResult = !result.Data.Any();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await ShowError();
            }
            finally
            {
                NotBusy();
            }
        }

        /// <summary>
        /// Busy flag for load-more only. ExecuteRefresh checks IsBusy instead, so a refresh can
        /// start while a page is still loading.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }

        private async void ExecuteLoadMore(EmpresaSeguindo item)
        {
            if (IsLoading || !_canLoadMore)
                return;

            // Only the row that is currently last triggers paging; earlier rows appearing are
            // ignored.
            if (item != Items[Items.Count - 1])
                return;

            IsLoading = true;

            try
            {
                _page += 1;
                // Example: with _page at 2 this asks for page 3. If a refresh sets _page to 1
                // meanwhile, the check below compares CurrentPage 3 with 1 and drops the rows.
                var result = await _empresaService.CarregarPaginadoAsync(_page, _preferidas, _userPosition);

                // A refresh started meanwhile reset _page to 1: this page belongs to the list it
                // replaces.
                if (result.CurrentPage != _page) return;

                Items.AddRange(result.Data);
                _canLoadMore = result.CurrentPage < result.LastPage;
            }
            catch (Exception e)
            {
                // The failed page is asked for again on the next scroll.
                _page -= 1;
                Logger.Log(e.ToString(), Category.Exception, Priority.None);
                Crashes.TrackError(e);
                await ShowError();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// IsBusy stops a double tap from opening the page twice and also blocks opening while a
        /// refresh runs. StoreDetailsPage reads the "storeId" parameter sent here.
        /// </summary>
        private async void ExecuteViewItem(EmpresaSeguindo item)
        {
            if (IsBusy)
                return;

            Busy();

            var nav = new NavigationParameters();
            nav.Add("storeId", item.ID);

            await NavigationService.NavigateAsync("StoreDetailsPage", nav);

            NotBusy();
        }

        /// <summary>
        /// Flips the item's IsFollowing only after Follow or Unfollow succeeds; a failure shows an
        /// alert and leaves the item unchanged.
        /// </summary>
        private async void ExecuteFollow(EmpresaSeguindo obj)
        {
            try
            {
                if (!obj.IsFollowing)
                {
                    await _empresaService.Follow(obj.ID);
                }
                else
                {
                    await _empresaService.Unfollow(obj.ID);
                }

                obj.IsFollowing = !obj.IsFollowing;
            }
            catch (Exception)
            {
                await ShowError("Não foi possível completar a operação.");
            }
        }

        /// <summary>
        /// Stores the position as [latitude, longitude] only when the service reports Ok. Denied
        /// permission, disabled geolocation, any other result and any exception are logged or
        /// ignored, and leave _userPosition as it was.
        /// </summary>
        private async Task GetUserLocation()
        {
            try
            {
                Logger.Log("Obtendo localização...", Category.Info, Priority.None);

                var result = await _userLocationService.GetLocationAsync();

                switch (result)
                {
                    case UserLocationService.LocationResultEnum.Ok:
                        Logger.Log("Localização obtida", Category.Info, Priority.None);
                        _userPosition = new[] { _userLocationService.Position.Latitude, _userLocationService.Position.Longitude };
                        break;

                    case UserLocationService.LocationResultEnum.PermissionDenied:
                    case UserLocationService.LocationResultEnum.GeolocationDisabled:
                        Logger.Log("Localização não obtida", Category.Info, Priority.None);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Erro ao obter localização", Category.Info, Priority.None);
                Logger.Log(ex.Message, Category.Exception, Priority.None);
                Logger.Log(ex.StackTrace, Category.Exception, Priority.None);
            }
        }

        /// <summary>
        /// Null until a position is found. It is kept across arrivals, so a favourites list opened
        /// after a full list still sends the earlier position.
        /// </summary>
        private double[] _userPosition;

        public bool Preferidas => _preferidas;

        /// <summary>
        /// Passes the mode on. StoreDetailsPage adds "fav" back only for favourites, and a missing
        /// key on return means the full list.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            parameters.Add("fav", _preferidas);
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing "fav" means the full store list.
            var fav = parameters.ContainsKey("fav") ? parameters.GetValue<bool>("fav") : false;
            _preferidas = fav;

            if (_preferidas)
            {
                Title = "Lojas preferidas";
            }
            else
            {
                Title = "Lojas";
                // Awaited before the refresh, so the first page already uses the position when one
                // is found.
                await GetUserLocation();
            }

            // Every arrival, including a return from a store page, reloads the list from page 1.
            RefreshCommand.Execute();
        }

        /// <summary>
        /// Frees cached images and forces a full garbage collection when the page is torn down.
        /// </summary>
        public void Destroy()
        {
            FFImageLoading.ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }
    }
}
