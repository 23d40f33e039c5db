/*
 * Backs the side menu of the master-detail shell: the header with the user's name, photo and city,
 * a fixed list of menu entries, and logout. The constructor subscribes to events from other pages:
 * the profile page's name and photo changes, a discovered address and the unread-notification
 * count. Name and photo are written back to SettingsManager, where the constructor reads them on
 * the next start. Menu taps navigate to an absolute path that rebuilds MainMasterDetailPage with a
 * NavigationPage around the chosen page. The Logout entry and the Logout event both clear settings
 * and return to HomePage.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Consumidor.Models;
using VelraTor.Core.Services;
using Xamarin.Forms;
using MenuItem = VelraTor.Consumidor.Models.MenuItem;

namespace VelraTor.Consumidor.ViewModels
{
    public class MainMasterDetailPageViewModel : BindableBase
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly INavigationService _navigationService;
        private readonly IUFService _ufService;
        private readonly IEventAggregator _eventAggregator;

        private MenuItem _notificationMenuItem;
        private string _fotoUsuario;
        private string _nomeUsuario;
        private string _cidade;

        /// <summary>
        /// A new command is returned on every read; its async lambda awaits ExecuteNavTo.
        /// </summary>
        public DelegateCommand<MenuItem> NavToCommand
        {
            get
            {
                return new DelegateCommand<MenuItem>(async (MenuItem item) => { await ExecuteNavTo(item); });
            }
        }

        public DelegateCommand UserSettingsCommand
        {
            get
            {
                return new DelegateCommand(ExecuteUserSettingsCommand);
            }
        }

        private IList<MenuItem> _menuItems = new List<MenuItem>();

        public MainMasterDetailPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IUFService ufService, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _ufService = ufService;
            _eventAggregator = eventAggregator;

            // The header starts from the values last saved in settings, so it shows them before
            // any event arrives.
            _nomeUsuario = SettingsManager.Get(SettingsKey.NomeUsuario);
            _fotoUsuario = SettingsManager.Get(SettingsKey.FotoUsuario);
            _cidade = "";

            SetupMenu();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _eventAggregator.GetEvent<FotoUsuarioAlterada>().Subscribe(val =>
            {
                FotoUsuario = val;
            });

            _eventAggregator.GetEvent<NomeUsuarioAlterado>().Subscribe(val =>
            {
                NomeUsuario = val;
            });

            _eventAggregator.GetEvent<UserAddressDiscovered>().Subscribe(OnUserAddressDiscovered);

            _eventAggregator.GetEvent<UserNotificationCountUpdated>().Subscribe(OnUserNotificationCountUpdated);

            // The profile page publishes this event after an e-mail change; it runs the same
            // Logout as the menu entry.
            _eventAggregator.GetEvent<Logout>().Subscribe(async val => await Logout());
        }

        /// <summary>
        /// The badge text is the count itself, so 3 becomes "3"; zero or below hides the badge with
        /// null. The update is marshalled to the main thread, so the event can be published from
        /// any thread.
        /// </summary>
        private void OnUserNotificationCountUpdated(int unreads)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _notificationMenuItem.Badge = unreads > 0 ? $"{unreads}" : null;
            });
        }

        /// <summary>
        /// A null address clears the city. Otherwise Locality "Campinas" with an ObterSiglaEstado
        /// result of "SP" gives "Campinas, SP", and a null result gives just "Campinas".
        /// </summary>
        private void OnUserAddressDiscovered(Plugin.Geolocator.Abstractions.Address address)
        {
            if (address == null)
            {
                Cidade = string.Empty;
                return;
            }

            string siglaEstado = _ufService.ObterSiglaEstado(address.AdminArea);
            Cidade = siglaEstado != null ? $"{address.Locality}, {siglaEstado}" : address.Locality;
        }

        /// <summary>
        /// The notifications entry is kept in a field so badge updates can change it in place. The
        /// last entry's Page "Logout" is the marker ExecuteNavTo checks for, and the two store-list
        /// entries differ only in the fav query value.
        /// </summary>
        private void SetupMenu()
        {
            _notificationMenuItem = new MenuItem("md-notifications", "Notificações", "NotificacoesPage");
            MenuItems.Add(_notificationMenuItem);
            MenuItems.Add(new MenuItem("md-local-offer", "Ofertas", "OfertasPage"));
            MenuItems.Add(new MenuItem("md-loyalty", "Cupons", "CupomListPage"));
            MenuItems.Add(new MenuItem("md-store-mall-directory", "Lojas", "StoreListPage?fav=false"));
            MenuItems.Add(new MenuItem("md-playlist-add-check", "Lojas Preferidas", "StoreListPage?fav=true"));
            MenuItems.Add(new MenuItem("md-attach-money", "Minha Economia", "EconomiaPage"));
            MenuItems.Add(new MenuItem("md-local-post-office", "Fale Conosco", "ContatoPage"));
            MenuItems.Add(new MenuItem("md-toys", "Sobre o Mellanex", "SobreTabbedPage"));
            MenuItems.Add(new MenuItem("md-exit-to-app", "Logout", "Logout"));
        }

        /// <summary>
        /// Navigation errors, such as a page name that cannot be resolved, show an alert instead of
        /// propagating.
        /// </summary>
        private async Task ExecuteNavTo(MenuItem obj)
        {
            if (obj == null)
                return;

            if (obj.Page == "Logout")
            {
                await Logout();
                return;
            }

            try
            {
                await _navigationService.NavigateAsync($"/MainMasterDetailPage/NavigationPage/{obj.Page}");
            }
            catch (Exception)
            {
                await _pageDialogService.DisplayAlertAsync("Ops", "Página não disponível", "OK");
            }


        }

        private async void ExecuteUserSettingsCommand()
        {
            // Reuses the menu path with a throwaway item, so the profile page opens as the detail
            // page like any other menu entry.
            await ExecuteNavTo(new MenuItem(null, null, "DadosPessoaisPage"));
        }

        private async Task Logout()
        {
            // Settings are cleared before navigating, and the absolute path replaces the whole
            // stack with the landing page.
            SettingsManager.ClearForLogout();
            await _navigationService.NavigateAsync("/NavigationPage/HomePage");
        }

        public IList<MenuItem> MenuItems
        {
            get { return _menuItems; }
            set { SetProperty(ref _menuItems, value); }
        }

        /// <summary>
        /// Every assignment is also saved to settings, even when SetProperty finds the value
        /// unchanged.
        /// </summary>
        public string FotoUsuario
        {
            get { return _fotoUsuario; }
            set
            {
                SetProperty(ref _fotoUsuario, value);
                SettingsManager.Set(SettingsKey.FotoUsuario, value);
            }
        }

        public string NomeUsuario
        {
            get { return _nomeUsuario; }
            set
            {
                SetProperty(ref _nomeUsuario, value);
                SettingsManager.Set(SettingsKey.NomeUsuario, value);
            }
        }

        public string Cidade
        {
            get { return _cidade; }
            set { SetProperty(ref _cidade, value); }
        }
    }
}
