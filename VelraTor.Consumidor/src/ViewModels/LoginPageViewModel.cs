/*
 * Signs a user in with e-mail and password. The credentials are exchanged for an access token, the
 * token is stored in settings, the profile is loaded, the user is published through the event
 * aggregator, and navigation moves to the home page. Credential errors get their own messages, and
 * any other failure is tracked and shown as a generic error. The view model also offers commands
 * to close the page and to open password recovery, and Destroy releases its references when the
 * page is torn down.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Core.Models;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class LoginPageViewModel : ViewModelBase, IDestructible
    {
        private DelegateCommand _loginCommand;
        private DelegateCommand _closeCommand;
        private DelegateCommand _recuperarCommand;

        private IAuthService _authService;
        private IUserService _userService;
        private IEventAggregator _eventAggregator;

        public DelegateCommand LoginCommand
        {
            get { return this._loginCommand; }
        }

        public DelegateCommand CloseCommand
        {
            get { return this._closeCommand; }
        }

        public DelegateCommand RecuperarCommand
        {
            get { return this._recuperarCommand; }
        }

        /// <summary>
        /// The commands are built here rather than lazily, so the getters above return the same
        /// instances until Destroy clears them.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator,
            IAuthService authService, IUserService userService)
            : base (navigationService, pageDialogService)
        {
            _authService = authService;
            _userService = userService;
            _eventAggregator = eventAggregator;

            // CanExecute is re-evaluated whenever IsBusy changes, which disables login while a
            // request runs.
            _loginCommand = new DelegateCommand(Login, () => !IsBusy).ObservesProperty(() => IsBusy);
            _closeCommand = new DelegateCommand(Close);
            // The recovery page opens modally. The navigation task is not awaited, so the command
            // returns at once.
            _recuperarCommand = new DelegateCommand(() =>
            {
                NavigationService.NavigateAsync("RecuperarSenhaPage", useModalNavigation: true);
            });
        }

        private async void Close()
        {
            await NavigationService.GoBackAsync();
        }

        #region Bindable Properties

        private string email;
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        #endregion

        /// <summary>
        /// Order matters: the token is stored, then the profile is loaded, and LoginEfetuado is
        /// published only with a non-null user.
        /// </summary>
        private async void Login()
        {
            // Busy here and NotBusy in the finally block bracket the whole request, including the
            // alerts shown from the catch blocks.
            Busy();

            try
            {
                // An APIInvalidCredentialsException thrown here is handled by the first catch,
                // before the general one.
                AuthToken authToken = await _authService.GetToken(Email, Password);

                // If loading the profile fails, this token remains stored.
                SettingsManager.Set(SettingsKey.AccessToken, authToken.AccessToken);

                User user = await ObterDadosUsuario();

                // The user is published before navigating, so subscribers receive it before the
                // home page is shown.
                _eventAggregator.GetEvent<LoginEfetuado>().Publish(user);

                await NavigationService.NavigateAsync(App.HomePagePath);
            }
            catch (APIInvalidCredentialsException e)
            {
                // The error code separates wrong credentials from other authentication failures.
                if (e.Error == "invalid_credentials")
                {
                    await ShowError("Usuário e/ou senha inválidos");
                    // Returning from a catch still runs the finally block, so NotBusy always runs.
                    return;
                }

                // Any other error code carried by the same exception type gets this general
                // authentication message instead of the credential one.
                await ShowError("Erro na autenticação. Verifique os dados e tente novamente.");
                return;
            }
            catch (Exception e)
            {
                // This catch also receives the "Usuário não encontrado" exception from
                // ObterDadosUsuario, as well as failures to store the token or to navigate.
                Crashes.TrackError(e);
                await ShowError();
                return;
            }
            finally
            {
                NotBusy();
            }
        }

        /// <summary>
        /// A null profile becomes an exception, so it goes through the general catch and is
        /// tracked.
        /// </summary>
        private async Task<User> ObterDadosUsuario()
        {
            User user = await _userService.CarregarDados();

            if (user == null)
            {
                throw new Exception("Usuário não encontrado");
            }

            return user;
        }

        /// <summary>
        /// Prism calls this when the page is destroyed. It clears every command and service
        /// reference this view model holds.
        /// </summary>
        public void Destroy()
        {
            _loginCommand = null;
            _closeCommand = null;
            _recuperarCommand = null;
            _authService = null;
            _userService = null;
            _eventAggregator = null;
        }
    }
}
