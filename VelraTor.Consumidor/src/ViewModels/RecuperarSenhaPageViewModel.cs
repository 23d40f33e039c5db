/*
 * Asks the user service to reset the password for the typed Email and, on success, sets
 * DisplayMessage so the page can show its confirmation. A not-found reply gets a specific error
 * dialog, and any other exception is reported to AppCenter before a generic error dialog is shown.
 */
using System;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
	public class RecuperarSenhaPageViewModel : ViewModelBase
    {
        readonly IUserService _userService;

        private DelegateCommand _closeCommand;
        private DelegateCommand _recoverCommand;

        #region Commands

        public DelegateCommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new DelegateCommand(() =>
                {
                    NavigationService.GoBackAsync();
                }));
            }
        }

        public DelegateCommand RecoverCommand
        {
            get
            {
                // The command is built on first read. Its can-execute is !IsBusy, and
                // ObservesProperty re-checks it whenever IsBusy changes, so the button stays
                // disabled while a request runs.
                return _recoverCommand ?? (_recoverCommand = new DelegateCommand(ExecuteRecover, () =>
                {
                    return !IsBusy;
                }).ObservesProperty(() => IsBusy));
            }
        }

        #endregion

        #region Properties

        private bool _displayMessage;
        public bool DisplayMessage
        {
            get { return _displayMessage; }
            set { SetProperty(ref _displayMessage, value); }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        #endregion

        #region Constructor

        public RecuperarSenhaPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IUserService userService) : base(navigationService, pageDialogService)
        {
            _userService = userService;
        }

        #endregion

        #region Methods

        private async void ExecuteRecover()
        {
            // Also stops a second request when ExecuteRecover is reached without going through
            // CanExecute.
            if (IsBusy)
                return;

            Busy();

            try
            {
                await _userService.ReiniciarSenha(Email);

                // Reached only if ReiniciarSenha finished without throwing.
                DisplayMessage = true;
            }
            catch (APINotFoundException)
            {
                await ShowError("Usuário não encontrado com este email. Confira se digitou o email correto.");
                return;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                await ShowError();
                return;
            }
            finally
            {
                // Runs after the returns in the catch blocks too, so IsBusy is always cleared and
                // RecoverCommand becomes usable again.
                NotBusy();
            }
        }

        #endregion
    }
}
