/*
 * Base view model that keeps the navigation, dialog and logging services it is given, along with a
 * busy state and the bindable values derived from it. It also offers helpers for absolute
 * navigation and error alerts. Which services are set depends on the constructor used.
 */
using System;
using System.Threading.Tasks;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class ViewModelBase : BindableBase
    {
        /// <summary>
        /// Null unless the constructor taking a logger was used; StoreListPageViewModel uses that
        /// one.
        /// </summary>
        public INavigationService NavigationService { get; private set; }
        public IPageDialogService PageDialogService { get; private set; }
        public ILoggerFacade Logger { get; private set; }

        double _opacityWhenBusy = 1;

        public ViewModelBase(
            INavigationService navigationService,
            IPageDialogService pageDialogService
        )
        {
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
        }

        public ViewModelBase(
            ILoggerFacade logger,
            INavigationService navigationService,
            IPageDialogService pageDialogService
        )
        {
            Logger = logger;
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
        }

        /// <summary>
        /// Sets only navigation, so ShowError throws here because PageDialogService stays null.
        /// </summary>
        public ViewModelBase(
            INavigationService navigationService
        )
        {
            NavigationService = navigationService;
        }

        ~ViewModelBase()
        {
            NavigationService = null;
            PageDialogService = null;
        }

        private bool _isBusy;
        /// <summary>
        /// Changed only through Busy and NotBusy. Each change also updates OpacityWhenBusy and
        /// IsNotBusy.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                SetProperty(ref _isBusy, value);
                // Example: busy gives an opacity of 0.5, and idle gives 1.
                OpacityWhenBusy = value ? .5 : 1;
                IsNotBusy = !_isBusy;
            }
        }

        private bool _isNotBusy;
        public bool IsNotBusy { get => _isNotBusy; set => SetProperty(ref _isNotBusy, value); }

        public double OpacityWhenBusy { get => _opacityWhenBusy; set => SetProperty(ref _opacityWhenBusy, value); }

        public void Busy()
        {
            IsBusy = true;
        }

        public void NotBusy()
        {
            IsBusy = false;
        }

        /// <summary>
        /// The leading slash makes Prism treat the URI as absolute and replace the navigation
        /// stack: "MainPage" becomes "/MainPage".
        /// </summary>
        public Task NavAsyncAndReset(string url, NavigationParameters args = null)
        {
            return NavigationService.NavigateAsync($"/{url}", args);
        }

        /// <summary>
        /// Shows an "Ops" alert with the message, or a default Portuguese failure text, and throws
        /// if no dialog service was given.
        /// </summary>
        public async Task ShowError(string message = null)
        {
            if (PageDialogService == null)
            {
                throw new Exception("PageDialogService não inicializado");
            }

            await PageDialogService.DisplayAlertAsync("Ops", message ?? "Não foi possível completar a operação.", "OK");
        }

        public void Log(string msg, string tag = null)
        {
            var type = GetType().Name;
            if (tag != null) msg = $"{type}.{tag}: {msg}";
            else msg = $"{type}: {msg}";
        }
    }
}
