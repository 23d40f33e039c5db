/*
 * Lists the current user's coupons in two tabs, active and used, with paging, totals, sharing and
 * a detail view. The tab lives in _filter, which FilterCommand or a string "filter" navigation
 * parameter sets, and every load reads it. ExecuteRefresh fetches page 1 and ExecuteLoadMore
 * appends later pages. Each captures the tab when it starts and reloads once it ends if the tab
 * changed in the meantime. The busy flag keeps loads and opening an item from overlapping. An
 * invalid-credentials error publishes LoginInvalido instead of showing an alert.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using VelraTor.Core.Models;
using VelraTor.Core.Services;
using System.Linq;
using System.Threading.Tasks;
using System;
using VelraTor.Consumidor.Events;
using Microsoft.AppCenter.Crashes;
using VelraTor.Controls;
using Xamarin.Forms;

namespace VelraTor.Consumidor.ViewModels
{
    public class CupomListPageViewModel : ViewModelBase, INavigatedAware, IDestructible
    {
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand<Cupom> LoadMoreCommand { get; private set; }
        public DelegateCommand<Cupom> ViewItemCommand { get; private set; }
        public DelegateCommand<string> FilterCommand { get; private set; }
        public DelegateCommand<Cupom> ShareCommand { get; private set; }
        public ObservableRangeCollection<Cupom> Items { get; private set; } = new ObservableRangeCollection<Cupom>();

        /// <summary>
        /// The header colours mark the selected tab. For active coupons the first header is Blue
        /// and the second White; ExecuteFilter swaps them for used coupons.
        /// </summary>
        private Color _headerColor1 = (Color)App.Instance.Resources["Blue"];
        private Color _headerColor2 = Color.White;
        private IEventAggregator _eventAggregator;
        private ICupomService _cupomService;
        private bool _emptyResult;
        private bool _notEmptyResult;
        /// <summary>
        /// These initial values match what ExecuteFilter sets for "ativos", the default tab.
        /// </summary>
        private string _title = "Cupons Ativos";
        private string _totalAtivos;
        private string _totalUsados;

        private string _filter = "ativos";
        private int _page = 1;
        private bool _canLoadMore = true;

        public CupomListPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, 
            ICupomService cupomService,IEventAggregator eventAggregator) 
            : base(navigationService, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _cupomService = cupomService;

            RefreshCommand = new DelegateCommand(async () => await ExecuteRefresh());
            LoadMoreCommand = new DelegateCommand<Cupom>(ExecuteLoadMore);
            ViewItemCommand = new DelegateCommand<Cupom>(ExecuteViewItem);
            ShareCommand = new DelegateCommand<Cupom>(ExecuteShare);
            FilterCommand = new DelegateCommand<string>(ExecuteFilter);
        }

        public bool EmptyResult
        {
            get => _emptyResult;
            set => SetProperty(ref _emptyResult, value);
        }

        public bool NotEmptyResult
        {
            get => _notEmptyResult;
            set => SetProperty(ref _notEmptyResult, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public Color HeaderColor1
        {
            get => _headerColor1;
            set => SetProperty(ref _headerColor1, value);
        }

        public Color HeaderColor2
        {
            get => _headerColor2;
            set => SetProperty(ref _headerColor2, value);
        }

        public string TotalAtivos
        {
            get => _totalAtivos;
            set => SetProperty(ref _totalAtivos, value);
        }

        public string TotalUsados
        {
            get => _totalUsados;
            set => SetProperty(ref _totalUsados, value);
        }

        /// <summary>
        /// ExecuteRefresh calls this with the first item whenever the result is not empty.
        /// </summary>
        public Action<Cupom> ScrollTopLV { get; internal set; }

        /// <summary>
        /// Any value other than "ativos" gets the used tab's colours and title. The value itself is
        /// stored as given and passed to the service.
        /// </summary>
        private void ExecuteFilter(string filter)
        {
            if (filter == "ativos")
            {
                HeaderColor1 = (Color) App.Instance.Resources["Blue"];
                HeaderColor2 = Color.White;
                Title = "Cupons Ativos";
            }
            else
            {
                HeaderColor1 = Color.White;
                HeaderColor2 = (Color)App.Instance.Resources["Blue"];
                Title = "Cupons Usados";
            }

            _filter = filter;
            // Starts the refresh without awaiting it. If a load is already running, the refresh
            // returns at once and the running load reloads afterwards because _filter changed.
            RefreshCommand.Execute();
        }

        /// <summary>
        /// If the request fails, both totals show "0": the defaults are kept and no alert is shown.
        /// </summary>
        private async Task GetTotalCupom()
        {
            int ativos = 0;
            int usados = 0;
            try
            {
                var result = await _cupomService.TotalPorUsuario();
                ativos = result.Ativos;
                usados = result.Usados;
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
                Log(ex.Message, "ExecuteRefresh");
            }
            
            TotalAtivos = ativos.ToString();
            TotalUsados = usados.ToString();
        } 

        /// <summary>
        /// Always restarts at page 1. A tab chosen while it ran is loaded once it ends.
        /// </summary>
        private async Task ExecuteRefresh()
        {
            if (IsBusy) return;
            Busy();            
            // Captured so the check at the end can detect a tab change made during the await.
            var filtro = _filter;

            try
            {
                _page = 1;
                _canLoadMore = true;
                var result = await _cupomService.CarregarPorUsuario(_page, _filter);

                Items.Clear();
                Items.AddRange(result.Data);

                // The two visibility flags come from the server's total, not from the number of
                // items returned.
                EmptyResult = result.Total == 0;
                NotEmptyResult = result.Total > 0;

                // Only when there are results, so Items.First() always has an item.
                if (!EmptyResult && ScrollTopLV != null)
                {
                    ScrollTopLV?.Invoke(Items.First());
                }
            }
            catch (APIInvalidCredentialsException)
            {
                _eventAggregator.GetEvent<LoginInvalido>().Publish();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Log(ex.Message, "ExecuteRefresh");
                await ShowError();
            }
            finally
            {
                NotBusy();
            }

            // Runs after NotBusy in the finally, because a set busy flag would make this nested
            // refresh return at once.
            if (filtro != _filter) await ExecuteRefresh();
        }

        private async void ExecuteLoadMore(Cupom item)
        {
            if (IsBusy || !_canLoadMore) return;

            // Only the last item appearing loads more. Any other item returns before the busy flag
            // is set.
            if (item != Items[Items.Count - 1]) return;

            Busy();
            var filtro = _filter;

            try
            {                
                // Pre-increment: after page 1 this asks for page 2.
                var result = await _cupomService.CarregarPorUsuario(++_page, _filter);
                
                Items.AddRange(result.Data);
                
                // Paging stops once the server's current page reaches its last page, e.g.
                // CurrentPage 3 of LastPage 3.
                _canLoadMore = result.CurrentPage < result.LastPage;                
            }
            catch (APIInvalidCredentialsException)
            {
                _eventAggregator.GetEvent<LoginInvalido>().Publish();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Log(ex.Message, "ExecuteLoadMore");
                await ShowError();
            }

            NotBusy();

            // The tab changed while this page loaded: the new tab's list replaces it.
            if (filtro != _filter) await ExecuteRefresh();
        }

        private async void ExecuteViewItem(Cupom item)
        {
            // Stays busy during navigation, so a second tap cannot open two detail pages.
            if (IsBusy) return;            
            Busy();

            // The tab is passed along. The detail page returns it as "filter" when left, and
            // OnNavigatedTo here reads it.
            var p = new NavigationParameters
            {
                { "cupom", item },
                { "filter", _filter }
            };
            await NavigationService.NavigateAsync("CupomDetailPage", p);

            NotBusy();
        }

        private async void ExecuteShare(Cupom item)
        {
            try
            {
                // Shares the coupon's offer. Errors are logged and shown but not sent to App
                // Center.
                await ShareHelper.ShareOferta(item.Oferta);
            }
            catch (Exception ex)
            {
                Log(ex.Message, "ExecuteShare");
                await ShowError();
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A filter passed in replaces the current tab before the reload; the offer pages send
            // their search criteria under the same key, which is no tab.
            if (parameters["filter"] is string)
            {
                _filter = parameters["filter"].ToString();
            }

            // A navigation marked with "isBack" keeps the list as it is. Otherwise the totals and
            // the first page are loaded.
            if (!parameters.ContainsKey("isBack"))
            {

                // Both start before either is awaited, so the totals request and the list request
                // run at the same time.
                var task1 = GetTotalCupom();
                var task2 = ExecuteRefresh();

                await Task.WhenAll(task1, task2);
            }
        }

        /// <summary>
        /// After this the services and most commands are null, so the instance is not meant to be
        /// used again.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator = null;
            _cupomService = null;
            RefreshCommand = null;
            LoadMoreCommand = null;
            ViewItemCommand = null;
            FilterCommand = null;
        }
    }
}
