/*
 * Boots the consumer app on Prism with DryIoc. It picks the first page from a stored access token,
 * wires app-wide events, and keeps the unread-notification count and the server-side push token up
 * to date. Settings hold the shared state: the stored access token gates both background calls,
 * the unread count is saved there and published through the event aggregator, and the push token's
 * last upload time throttles resends. The bottom menu publishes a page name, and this class turns
 * that name into navigation under the master-detail page.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Iconize;
using Plugin.Iconize.Fonts;
using Prism;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Core.Models;
using VelraTor.Core.Services;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xamarin.Forms;

namespace VelraTor.Consumidor
{
    public partial class App : PrismApplication
    {
        public const string HomePagePath = "/MainMasterDetailPage/NavigationPage/OfertasPage";

        private string _userAccessToken;
        private IEventAggregator _eventAggregator;

        public App(IPlatformInitializer initializer)
            : base(initializer) { 
            Logger = new MyLogger();

            // Registers the Material and FontAwesome icon modules, which resolve icon names such
            // as the md- ones used by the bottom menu.
            Iconize.With(new MaterialModule())
                .With(new FontAwesomeRegularModule());
        }

        public ILoggerFacade Logger { get; }
        public static App Instance => (App)Xamarin.Forms.Application.Current;
        public static bool NotificationOpened { get; set; }
        public static Action<FbData> PostSuccessFacebookAction { get; set; }
        public static Action<string> PostErrorFacebookAction { get; set; }

        public static string OfertasUrl =>
            "MainMasterDetailPage/NavigationPage/OfertasPage";
        public static string NotificacoesUrl =>
            "/MainMasterDetailPage/NavigationPage/NotificacoesPage";

        /// <summary>
        /// Backed only by the token read in OnInitialized; CountNotifications and UpdatePushToken
        /// check settings directly instead.
        /// </summary>
        public bool IsLoggedIn => _userAccessToken != null;

        protected override void OnInitialized()
        {
            InitializeComponent();
            // The aggregator has to be resolved before RegisterGlobalEvents subscribes through it.
            _eventAggregator = Container.Resolve<IEventAggregator>();
            RegisterGlobalEvents();

            _userAccessToken = SettingsManager.Get(SettingsKey.AccessToken);

            // Logged-in users land on offers, or on notifications when the static
            // NotificationOpened flag is set; everyone else gets the home page inside a navigation
            // page. The last argument turns animation off or on.
            if (IsLoggedIn)
            {
                NavigationService.NavigateAsync(NotificationOpened ? NotificacoesUrl : OfertasUrl, null, null, false);
            } else
            {
                NavigationService.NavigateAsync($"NavigationPage/{nameof(HomePage)}", null, null, true);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Starts App Center with one key per platform and enables analytics and crash
            // reporting.
            AppCenter.Start($"android={Config.MOBILE_CENTER_ANDROID_KEY};" +
                            $"ios={Config.MOBILE_CENTER_IOS_KEY};",
                                typeof(Analytics), typeof(Crashes));

            CountNotifications();
            UpdatePushToken();
        }

        protected override void OnResume()
        {
            base.OnResume();
            CountNotifications();
        }

        private void OnUserNotification(IDictionary<string, string> data)
        {
            // A payload whose open_notifications is "true" jumps straight to the notifications
            // page on the main thread, because navigation touches the UI; any other payload only
            // refreshes the count.
            if (data.ContainsKey("open_notifications") && data["open_notifications"] == "true")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationService.NavigateAsync(NotificacoesUrl);
                });
            } else
            {
                CountNotifications();
            }
        }

        private void CountNotifications()
        {
            if (SettingsManager.Get(SettingsKey.AccessToken, null) == null)
            {
                return;
            }

            // Runs on the thread pool. The count is saved to settings so a newly built bottom menu
            // can read it, then published to live subscribers, and errors are caught and logged
            // inside the task.
            Task.Run(async () =>
            {
                try
                {
                    var userNotificationService = Container.Resolve<IUserNotificationService>();
                    int countUnread = await userNotificationService.NaoLidas();

                    SettingsManager.Set(SettingsKey.NotificationCounter, countUnread.ToString());
                    _eventAggregator.GetEvent<UserNotificationCountUpdated>().Publish(countUnread);
                    Logger.Log($"{countUnread} notificacoes nao lidas", Category.Info, Priority.None);

                } catch (Exception e)
                {
                    Logger.Log("CountNotifications Exception:", Category.Exception, Priority.None);
                    Logger.Log(e.StackTrace, Category.Exception, Priority.None);
                }
            });
        }

        private void RegisterGlobalEvents()
        {
            _eventAggregator.GetEvent<LoginEfetuado>().Subscribe(OnLoginEfetuado);
            _eventAggregator.GetEvent<LoginInvalido>().Subscribe(this.OnLoginInvalido);
            _eventAggregator.GetEvent<NewUserNotification>().Subscribe(this.OnUserNotification);
            _eventAggregator.GetEvent<BottomMenuChanged>().Subscribe(this.OnBottomMenuChanged);
        }

        public void UpdatePushToken(bool force = false)
        {
            // Nothing is sent unless both an access token and a push token are stored.
            bool logado = SettingsManager.Get(SettingsKey.AccessToken, null) != null;
            string token = SettingsManager.Get(SettingsKey.PushToken, null);

            if (!logado || token == null)
            {
                return;
            }

            string lastUpdate = SettingsManager.Get(SettingsKey.PushTokenLastUpdate, null);

            // Unless forced, a resend within 60 seconds of the last success is skipped: stored
            // 12:00:00 and checked at 12:00:45 gives 45 and returns, while 12:01:10 gives 70 and
            // proceeds.
            if (lastUpdate != null && !force)
            {
                var lastUpdateDate = DateTime.Parse(lastUpdate);
                Logger.Log($"Ultima atualizacao do push_token no servidor: {lastUpdate}", Category.Info, Priority.High);

                if ((DateTime.Now - lastUpdateDate).TotalSeconds < 60)
                {
                    Logger.Log("Ignorando atualizacao do push_token no servidor", Category.Info, Priority.High);
                    return;
                }
            }

            Task.Run(async () =>
            {
                var userService = Container.Resolve<IUserService>();
                try
                {
                    await userService.AtualizarPushToken(token);

                    // Written only after a successful upload, in round-trip format that
                    // DateTime.Parse reads back, so a failed upload is retried on the next call.
                    SettingsManager.Set(SettingsKey.PushTokenLastUpdate, DateTime.Now.ToString("O"));
                    Logger.Log("Push token atualizado no servidor", Category.Info, Priority.High);
                }
                catch (Exception e)
                {
                    Logger.Log(e.Message, Category.Debug, Priority.High);
                }
            });
        }

        private async void OnLoginInvalido()
        {
            // The alert is awaited, so the stack resets to the home page only after the user
            // dismisses it.
            await Container.Resolve<IPageDialogService>().DisplayAlertAsync("Login", "Seu login expirou e está inválido. Você deve fazer o login novamente.", "OK");
            await NavigationService.NavigateAsync("/NavigationPage/HomePage");
        }

        private static void OnLoginEfetuado(User user)
        {
            // Caches the user's name, email and photo URL, then reaches the running instance,
            // since this handler is static, to upload the push token and refresh the count.
            SettingsManager.Set(SettingsKey.NomeUsuario, user.Name);
            SettingsManager.Set(SettingsKey.EmailUsuario, user.Email);
            SettingsManager.Set(SettingsKey.FotoUsuario, user.PhotoUrl);

            Instance.UpdatePushToken();
            Instance.CountNotifications();
        }

        private async void OnBottomMenuChanged(string page)
        {
            // The page string comes from BottomMenu with its query intact: StoreListPage?fav=true
            // becomes /MainMasterDetailPage/NavigationPage/StoreListPage?fav=true, a rooted path
            // that replaces the stack.
            string url = $"/MainMasterDetailPage/NavigationPage/{page}";

            try
            {
                await NavigationService.NavigateAsync(url, null, null, false);
            }
            catch (Exception ex)
            {
                Logger.Log("BottomMenuChanged Error: " + ex.Message, Category.Exception, Priority.None);
            }
        }

        public class MyLogger : ILoggerFacade, ILogger
        {
            public void Log(string message, Category category, Priority priority)
            {
            }

            public void WriteLine(string message)
            {
            }
        }
    }
}
