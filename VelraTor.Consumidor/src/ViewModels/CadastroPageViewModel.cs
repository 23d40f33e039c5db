/*
 * Registers a new user account and then signs it in. The form binds Nome, Sobrenome, Email and
 * Senha, plus four public validity flags, and SalvarCommand is gated on all four flags. On save,
 * the user service creates the account. GetToken then requests a token with the same e-mail and
 * password, and the user is taken to the confirmation page with the name and e-mail as query
 * values. API validation errors are shown as alerts, and an e-mail error is shown by its first
 * message. Destroy publishes CadastroPageDestroyed and drops every service and command reference.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using VelraTor.Core.Services;
using System.Threading.Tasks;
using System;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using VelraTor.Consumidor.Events;

namespace VelraTor.Consumidor.ViewModels
{
    public class CadastroPageViewModel : ViewModelBase, IDestructible
    {
        private IAuthService _authService;
        private IUserService _userService;
        private IEventAggregator _eventAggregator;
        private string _nome;
        private string _sobrenome;
        private string _email;
        private string _senha;
        private DelegateCommand _exibirTermosCommand;
        private DelegateCommand _exibirPoliticaCommand;
        private DelegateCommand _salvarCommand;
        /// <summary>
        /// Read together by CanExecuteSalvar, which allows saving only when all four are true.
        /// </summary>
        private bool _nomeValido;
        private bool _emailValido;
        private bool _email2Valido;
        private bool _senhaValida;

        public DelegateCommand ExibirTermosCommand => _exibirTermosCommand;
        public DelegateCommand ExibirPoliticaCommand => _exibirPoliticaCommand;
        public DelegateCommand SalvarCommand => _salvarCommand;

        public string Nome
        {
            get => _nome;
            set => SetProperty(ref _nome, value);
        }

        public string Sobrenome
        {
            get => _sobrenome;
            set => SetProperty(ref _sobrenome, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Senha
        {
            get => _senha;
            set => SetProperty(ref _senha, value);
        }

        public bool NomeValido
        {
            get => _nomeValido;
            set => SetProperty(ref _nomeValido, value);
        }

        public bool EmailValido
        {
            get => _emailValido;
            set => SetProperty(ref _emailValido, value);
        }

        public bool Email2Valido
        {
            get => _email2Valido;
            set => SetProperty(ref _email2Valido, value);
        }

        public bool SenhaValida
        {
            get => _senhaValida;
            set => SetProperty(ref _senhaValida, value);
        }


        public CadastroPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IUserService userService, IAuthService authService, IEventAggregator eventAggregator) :
            base(navigationService, pageDialogService)
        {
            _authService = authService;
            _userService = userService;
            _eventAggregator = eventAggregator;

            // CanExecuteSalvar is the gate, so Prism consults it whenever the command's CanExecute
            // is queried, including before ExecuteSalvar runs.
            _salvarCommand = new DelegateCommand(ExecuteSalvar, CanExecuteSalvar);      
            // Both page commands navigate relative to this page, and the task NavigateAsync
            // returns is not awaited.
            _exibirTermosCommand = new DelegateCommand(() => NavigationService.NavigateAsync("TermosUsoPage"));
            _exibirPoliticaCommand = new DelegateCommand(() => NavigationService.NavigateAsync("PrivacidadePage"));
        }

        /// <summary>
        /// It is async void because it is the command's action, so every exception is caught
        /// inside. IsBusy stops a second tap while a save is pending.
        /// </summary>
        public async void ExecuteSalvar()
        {
            if (IsBusy) return;

            Busy();

            try
            {
                // The account has to exist first, because GetToken logs in with these same Email
                // and Senha values.
                await _userService.Cadastrar(Nome, Sobrenome, Email, Senha, Core.Services.UserType.User);
                await GetToken();

                // Name, surname and e-mail go to the confirmation page as query values under nome,
                // snome and email.
                await NavigationService.NavigateAsync($"CadastroPageOK?nome={Nome}&snome={Sobrenome}&email={Email}", null, true);
            }
            catch (APIValidationException ex)
            {
                // A validation failure keyed "email" shows the first message for that key.
                // Failures under any other key get the generic field message.
                if (ex.Errors.Keys.Contains("email"))
                {
                    await PageDialogService.DisplayAlertAsync("Atenção", ex.Errors["email"].First(), "OK");
                }
                else
                {
                    await PageDialogService.DisplayAlertAsync("Erro", "Confira se preencheu os campos corretamente.", "OK");
                }
            }
            catch (Exception ex)
            {
                // Any other failure is reported to App Center before the generic alert appears.
                Crashes.TrackError(ex);
                await PageDialogService.DisplayAlertAsync("Ops", "Não foi possível completar o cadastro. Tente mais tarde", "OK");
            }
            finally
            {
                // Runs on every path, so the busy flag is cleared and the user can try again.
                NotBusy();
            }
        }

        /// <summary>
        /// Returns true only when all four flags are true. Otherwise it also starts an error alert
        /// without awaiting it, so each false evaluation shows that alert.
        /// </summary>
        private bool CanExecuteSalvar()
        {
            if (NomeValido && EmailValido && Email2Valido && SenhaValida)
            {
                return true;
            }
            else
            {
                PageDialogService.DisplayAlertAsync("Erro", "Confira se preencheu os campos corretamente.", "OK");
                return false;
            }
        }

        /// <summary>
        /// The access token is stored, and LoginEfetuado published, only when the response carries
        /// no error. A failed token request does not throw, so registration still moves on to the
        /// confirmation page.
        /// </summary>
        async Task GetToken()
        {
            // Reuses the credentials just registered. Because of ConfigureAwait(false), the rest
            // of this method may continue off the calling context.
            var token = await _authService.GetToken(this.Email, this.Senha).ConfigureAwait(false);

            if (token.Error == null)
            {
                // The token is saved before the event is published, so it is already stored when
                // subscribers run.
                SettingsManager.Set(SettingsKey.AccessToken, token.AccessToken);

                // Como nos outros logins: o App guarda o nome e o e-mail, envia o token de push e
                // conta as notificações.
                _eventAggregator.GetEvent<LoginEfetuado>().Publish(new Core.Models.User()
                {
                    Name = Nome,
                    Email = Email
                });
            }
        }

        /// <summary>
        /// Publishes before _eventAggregator is cleared, because the aggregator is gone afterwards.
        /// Once the references are nulled, none of the commands or services can be used on this
        /// instance.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator.GetEvent<CadastroPageDestroyed>().Publish();

            _eventAggregator = null;
            _authService = null;
            _userService = null;
            _salvarCommand = null;
            _exibirTermosCommand = null;
            _exibirPoliticaCommand = null;
        }
    }
}
