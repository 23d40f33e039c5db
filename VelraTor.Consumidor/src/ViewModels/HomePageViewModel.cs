/*
 * Drives the landing page shown before login: a carousel of four fixed slides, commands that open
 * the login and registration pages, and the handling of the Facebook login result. The constructor
 * gives App two callbacks into this instance. On success, FacebookLoginSuccess exchanges the
 * Facebook data for an access token, stores it, uploads the profile photo, publishes LoginEfetuado
 * and navigates to App.HomePagePath. The navigation commands are guarded by the private _isBusy
 * flag, while the Facebook path uses the base IsBusy, so the two guards do not block each other.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class HomePageViewModel : ViewModelBase, IDestructible
    {
        private bool _isBusy;

        private IAuthService _authService;
        private IUserService _userService;
        private ILogger _logger;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Each command is created on first read and then reused.
        /// </summary>
        private DelegateCommand _fbLoginCommand, _loginCommand, _registerCommand;

        public DelegateCommand FbLoginCommand
        {
            get { return _fbLoginCommand ?? (_fbLoginCommand = new DelegateCommand(() => { return; })); }
        }

        public DelegateCommand LoginCommand
        {
            get { return _loginCommand ?? (_loginCommand = new DelegateCommand(ExecuteLoginCommand)); }
        }

        public DelegateCommand RegisterCommand
        {
            get { return _registerCommand ?? (_registerCommand = new DelegateCommand(ExecuteRegisterCommand)); }
        }

        public HomePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IAuthService authService, IUserService userService, IEventAggregator eventAggregator, ILogger logger) : base(navigationService, pageDialogService)
        {
            _authService = authService;
            _userService = userService;
            _logger = logger;
            _eventAggregator = eventAggregator;

            _slides = new List<HomeSlide>()
            {
                HomeSlide.Create("Slide1.jpg", "ico_mark.png", "Todas as lojas\nao seu redor"),
                HomeSlide.Create("Slide2.jpg", "ico_gift.png", "Todos os produtos\nque você procura!"),
                HomeSlide.Create("Slide3.jpg", "ico_bag.png", "Todas as ofertas\nque você adora!"),
                HomeSlide.Create("Slide4.jpg", "ico_heart.png", "Economize, siga,\ncurta e compartilhe!")
            };

            // App keeps these callbacks pointing at this instance. They are cleared after a
            // successful Facebook login, or when this page is left for good.
            App.PostSuccessFacebookAction = FacebookLoginSuccess;
            App.PostErrorFacebookAction = FacebookLoginError;
        }

        ~HomePageViewModel()
        {
            _authService = null;
            _userService = null;
            _loginCommand = null;
            _registerCommand = null;
        }

        #region Bindable Properties

        private IList<HomeSlide> _slides;
        public IList<HomeSlide> Slides
        {
            get { return _slides; }
            set { SetProperty(ref _slides, value); }
        }

        #endregion

        /// <summary>
        /// _isBusy is cleared only after the navigation finishes, so taps during the transition are
        /// ignored. The login page opens modally inside its own NavigationPage.
        /// </summary>
        private async void ExecuteLoginCommand()
        {
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;

            await NavigationService.NavigateAsync($"NavigationPage/LoginPage", useModalNavigation: true);

            _isBusy = false;
        }

        private async void ExecuteRegisterCommand()
        {
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;

            await NavigationService.NavigateAsync($"CadastroPage");

            _isBusy = false;
        }

        /// <summary>
        /// A missing e-mail sends the user to manual registration before any service call. That
        /// early return is outside the try/finally, so NotBusy is called by hand there.
        /// </summary>
        private async void FacebookLoginSuccess(FbData obj)
        {
            if (IsBusy)
            {
                return;
            }

            Busy();

            if (obj.Email == null)
            {
                await PageDialogService.DisplayAlertAsync("Ops", "Não foi possível obter o seu endereço de email no Facebook. Sem problemas, você pode continuar com o cadastro manual?", "OK");
                await NavigationService.NavigateAsync($"CadastroPage");
                NotBusy();
                return;
            }

            try
            {
                Core.Models.AuthToken authToken = await _authService.AuthenticateWithFacebook(obj.Id, obj.Email, obj.FirstName, obj.LastName);

                // The token is saved before the photo upload. If the upload then throws, the error
                // alert shows, the token stays stored and the page is not left.
                SettingsManager.Set(SettingsKey.AccessToken, authToken.AccessToken);

                await UpdateUserState(obj);

                // The callbacks are released only after a successful login; after an error they
                // stay set, so another attempt reaches this instance again.
                App.PostSuccessFacebookAction = null;
                App.PostErrorFacebookAction = null;

                await NavigationService.NavigateAsync(App.HomePagePath);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                _logger.WriteLine($"Facebook auth error: {e.Message}");
                await PageDialogService.DisplayAlertAsync("Ops", "Não foi possível completar a operação.", "OK");
            }
            finally
            {
                NotBusy();
            }
        }

        /// <summary>
        /// Uploads the Facebook profile picture only when ProfileUrl is set; otherwise the event's
        /// PhotoUrl is null. Name carries only the first name.
        /// </summary>
        private async Task UpdateUserState(FbData obj)
        {
            string photoUrl = null;

            if (obj.ProfileUrl != null)
            {
                photoUrl = await _userService.SalvarAvatar(obj.ProfileUrl);
            }

            _eventAggregator.GetEvent<LoginEfetuado>().Publish(new Core.Models.User()
            {
                Name = obj.FirstName,
                Email = obj.Email,
                PhotoUrl = photoUrl
            });
        }

        /// <summary>
        /// Shows the given error text as the alert body, without any busy guard.
        /// </summary>
        private async void FacebookLoginError(string error)
        {
            await PageDialogService.DisplayAlertAsync("Login Facebook", error, "OK");
        }

        /// <summary>
        /// Callbacks that a newer landing page has taken over are left to it.
        /// </summary>
        public void Destroy()
        {
            // Delegate equality compares both the target and the method, so only callbacks that
            // still point at this instance are cleared.
            if (App.PostSuccessFacebookAction == (Action<FbData>)FacebookLoginSuccess) App.PostSuccessFacebookAction = null;
            if (App.PostErrorFacebookAction == (Action<string>)FacebookLoginError) App.PostErrorFacebookAction = null;
        }
    }

    /// <summary>
    /// Data for one carousel slide. Its auto-properties raise no change notifications, even though
    /// it derives from BindableBase.
    /// </summary>
    public class HomeSlide : BindableBase
    {
        public string BackgroundImage { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }

        public static HomeSlide Create(string image, string icon, string title)
        {
            return new HomeSlide
            {
                BackgroundImage = image,
                Icon = icon,
                Title = title
            };
        }
    }
}
