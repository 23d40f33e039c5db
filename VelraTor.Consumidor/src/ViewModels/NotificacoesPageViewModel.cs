/*
 * Shows the user's notification list and keeps it current while the page is visible. OnNavigatedTo
 * subscribes to NewUserNotification and loads the list; each later event reloads it, and
 * OnNavigatedFrom removes the subscription. Each loaded notification is wrapped in a
 * UserNotificationListItem, and EmptyList records whether any came back. Selecting an item marks
 * it read locally and then navigates according to its event type. In the background, the read is
 * sent to the service, and the unread counter it returns is saved to settings and published as
 * UserNotificationCountUpdated.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelraTor.Core.Services;
using VelraTor.Consumidor.Events;
using VelraTor.Consumidor.Models;
using Microsoft.AppCenter.Crashes;

namespace VelraTor.Consumidor.ViewModels
{
    public class NotificacoesPageViewModel : ViewModelBase, INavigatedAware, IDestructible
    {
        private ILoggerFacade _logger;
        private IEventAggregator _eventAggregator;
        private IUserNotificationService _notificacaoService;
        private List<UserNotificationListItem> _items;
        private bool _emptyList;
        private bool _isLoading;

        /// <summary>
        /// Each read of this property builds a new DelegateCommand, and every instance just reruns
        /// Carregar.
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    await Carregar();
                });
            }
        }

        /// <summary>
        /// Like RefreshCommand, a new command is built on each read, always bound to
        /// OpenPageForItem.
        /// </summary>
        public DelegateCommand<UserNotificationListItem> ItemSelectedCommand
        {
            get
            {
                return new DelegateCommand<UserNotificationListItem>(OpenPageForItem);
            }
        }

        public List<UserNotificationListItem> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public bool EmptyList
        {
            get { return _emptyList; }
            set { SetProperty(ref _emptyList, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public NotificacoesPageViewModel(INavigationService navigationService,
                                         IPageDialogService pageDialogService,
                                         ILoggerFacade logger,
                                         IEventAggregator eventAggregator,
                                         IUserNotificationService notificacaoService)
                      : base(navigationService, pageDialogService)
        {
            _notificacaoService = notificacaoService;
            _logger = logger;
            _eventAggregator = eventAggregator;
        }

        #region INavigatedAware
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Passing the same method group removes the handler added in OnNavigatedTo, so new
            // notifications no longer trigger reloads while the page is not shown.
            _eventAggregator.GetEvent<NewUserNotification>().Unsubscribe(OnNewUserNotification);
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Subscribes before the first load, so leaving the page while it loads still
            // unsubscribes.
            _eventAggregator.GetEvent<NewUserNotification>().Subscribe(OnNewUserNotification);

            await Carregar();
        }
        #endregion

        #region Notification
        /// <summary>
        /// The event data is ignored: any new notification causes the whole list to be fetched
        /// again.
        /// </summary>
        private async void OnNewUserNotification(IDictionary<string, string> data)
        {
            await Carregar();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Replaces the whole list with what the service returns. For example, 3 notifications give
        /// Items.Count 3 and EmptyList false, and 0 give EmptyList true. If the call throws, Items
        /// and EmptyList keep their previous values, and the error is tracked and shown.
        /// </summary>
        private async Task Carregar()
        {
            Busy();

            try
            {
                var notificacoes = await _notificacaoService.Carregar();

                // A new list is assigned instead of changing the old one, so SetProperty sees a
                // different reference and raises the change.
                Items = notificacoes
                    .Select(x => new UserNotificationListItem(x))
                    .ToList();

                EmptyList = !Items.Any();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await ShowError();
            }

            // Reached after a successful load and after the catch block has reported an error.
            NotBusy();
        }

        /// <summary>
        /// A null item is ignored. The item is marked read before navigation, so the read state
        /// does not wait for the page change. Events other than the two handled below are only
        /// marked read.
        /// </summary>
        private async void OpenPageForItem(UserNotificationListItem item)
        {
            if (item == null) return;
            _logger.Log($"Event={item.Data.Event}, CupomId={item.Data.CupomId}, OfertaId={item.Data.OfertaId}", Category.Info, Priority.None);
            MarkAsRead(item);

            switch (item.Data.Event)
            {
                // new_comment takes OfertaId straight from the data, while new_offer reads
                // Data.Oferta.ID, so an offer notification must carry its Oferta object.
                case "new_comment":
                    var p1 = new NavigationParameters();
                    p1.Add("ofertaId", item.Data.OfertaId);
                    await NavigationService.NavigateAsync("ComentariosPage", p1);
                    break;
                case "new_offer":
                    var p2 = new NavigationParameters();
                    p2.Add("ofertaId", item.Data.Oferta.ID);
                    await NavigationService.NavigateAsync("OfertaDetailPage", p2);
                    break;
            }
        }

        /// <summary>
        /// Read is set at once so the list reflects it immediately. The server call runs on the
        /// thread pool without being awaited, so the caller continues to navigation. A failure is
        /// only tracked and logged, and the item stays marked read locally.
        /// </summary>
        private void MarkAsRead(UserNotificationListItem item)
        {
            item.Read = true;
            Task.Run(async () =>
            {
                try
                {
                    var counter = await _notificacaoService.Ler(item.Data.Id);
                    // The counter is stored as a string under NotificationCounter and then
                    // published as the number itself.
                    SettingsManager.Set(SettingsKey.NotificationCounter, counter.ToString());
                    _eventAggregator.GetEvent<UserNotificationCountUpdated>().Publish(counter);
                    _logger.Log($"Notificação lida. (itemId={item.Data.Id})", Category.Info, Priority.None);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    _logger.Log(ex.StackTrace, Category.Exception, Priority.None);
                }
            });
        }
        #endregion

        /// <summary>
        /// Drops the event aggregator and the service so this view model no longer references them.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator = null;
            _notificacaoService = null;
        }
    }
}
