/*
 * Lets the user edit their profile: name, surname, e-mail, an optional new password and a photo.
 * On each navigation to the page, CarregarDados loads the stored profile into the bindable
 * properties. AlterarFotoCommand takes or picks a photo, keeps its local path in _fotoPath and
 * shows it at once through UserAvatar. SalvarCommand sends the profile, uploads any pending photo,
 * and publishes events for the new name, the new photo and, when the e-mail changed, logout.
 * Destroy publishes a page-destroyed event and then clears the services and commands.
 */
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using VelraTor.Consumidor.Events;
using VelraTor.Core.IO;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class DadosPessoaisPageViewModel : ViewModelBase, IDestructible, INavigatedAware
    {
        /// <summary>
        /// Set by CanExecuteSalvar when Senha holds non-blank text and read by ExecuteSalvar to
        /// decide whether the password goes to Atualizar, so it reflects the last time the
        /// can-execute check ran.
        /// </summary>
        private bool _alterarSenha;
        /// <summary>
        /// Local path of a photo that was taken or picked but not yet uploaded, or null when there
        /// is none; SalvarAvatar deletes that file and resets this field after a successful upload.
        /// </summary>
        private string _fotoPath;

        private IEventAggregator _eventAggregator;
        private IUserService _userService;
        private IPhotoHelper _photoHelper;
        private IFileHelper _fileHelper;

        private DelegateCommand _alterarFotoCommand;
        private DelegateCommand _salvarCommand;

        private string _userAvatar;

        public DadosPessoaisPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, IUserService userService, IPhotoHelper photoHelper, IFileHelper fileHelper) : base(navigationService, pageDialogService)
        {
            _userService = userService;
            _eventAggregator = eventAggregator;
            _photoHelper = photoHelper;
            _fileHelper = fileHelper;

            _alterarFotoCommand = new DelegateCommand(ExecuteAlterarFoto);
            // Whatever asks this command whether it can execute also recomputes _alterarSenha and
            // may show the error alert, because both happen inside CanExecuteSalvar.
            _salvarCommand = new DelegateCommand(ExecuteSalvar, CanExecuteSalvar);
        }

        public DelegateCommand SalvarCommand
        {
            get { return _salvarCommand; }
        }

        public DelegateCommand AlterarFotoCommand
        {
            get { return _alterarFotoCommand; }
        }

        /// <summary>
        /// Returns null without calling the service when no photo is pending. Otherwise it reads
        /// the file's bytes, uploads them, and deletes the local file only after the upload
        /// returns; if the upload throws, the file and _fotoPath stay, so a later save tries again.
        /// </summary>
        private async Task<string> SalvarAvatar()
        {
            if (_fotoPath == null)
            {
                return null;
            }

            byte[] fileBytes = _fileHelper.ReadAllBytes(_fotoPath);
            string avatarUrl = await _userService.SalvarAvatar(fileBytes);

            _fileHelper.Delete(_fotoPath);
            _fotoPath = null;

            return avatarUrl;
        }

        /// <summary>
        /// async void, so the command cannot await it; IsBusy is the only guard against a second
        /// tap starting a concurrent save. Every exception is caught, so NotBusy at the end runs on
        /// both paths.
        /// </summary>
        private async void ExecuteSalvar()
        {
            if (IsBusy)
            {
                return;
            }

            Busy();
            bool logout = false;

            try
            {
                // Senha is passed only when _alterarSenha is set, and null goes in its place
                // otherwise; the fifth argument is always null here.
                await _userService.Atualizar(Nome, Sobrenome, Email, _alterarSenha ? Senha : null, null);

                // If the e-mail differs from the stored one, the session is ended. This is
                // published only after the alert has been shown, the error alert too when only
                // the photo failed.
                logout = Email != SettingsManager.Get(SettingsKey.EmailUsuario);

                // Sent as soon as the profile update succeeds and before the avatar upload, so the
                // new name reaches subscribers even if the photo then fails.
                _eventAggregator.GetEvent<NomeUsuarioAlterado>().Publish(Nome);

                // The avatar is uploaded after the profile update. If the upload throws, the other
                // fields are already saved and the error path runs, ending a session whose e-mail
                // changed.
                string avatarUrl = await SalvarAvatar();
                // Null means no photo was pending, so no photo event is sent.
                if (avatarUrl != null)
                {
                    _eventAggregator.GetEvent<FotoUsuarioAlterada>().Publish(avatarUrl);
                }

                await PageDialogService.DisplayAlertAsync(null, "Dados atualizados com sucesso!", "OK");

                if (logout)
                {
                    _eventAggregator.GetEvent<Logout>().Publish(true);
                }
            }
            catch (Exception e)
            {
                // Errors from the profile update, from the avatar upload and from the success
                // alert all end up here.
                Crashes.TrackError(e);
                await ShowError();

                if (logout)
                {
                    _eventAggregator.GetEvent<Logout>().Publish(true);
                }
            }

            NotBusy();
        }

        /// <summary>
        /// Example: a blank Senha leaves _alterarSenha false, so only NomeValido and EmailValido
        /// count; Senha "abc" with SenhaConfValida false yields false and shows the alert. The
        /// three flags are only read here, never computed.
        /// </summary>
        private bool CanExecuteSalvar()
        {
            _alterarSenha = false;

            bool senhaValida = true;

            if (!string.IsNullOrWhiteSpace(Senha))
            {
                _alterarSenha = true;
                senhaValida = SenhaConfValida;
            }

            bool valido = NomeValido & EmailValido & senhaValida;

            if (!valido)
            {
                // Not awaited, so the check returns its result while the alert is still open.
                PageDialogService.DisplayAlertAsync("Erro", "Confira se preencheu os campos corretamente.", "OK");
            }

            return valido;
        }

        private async void ExecuteAlterarFoto()
        {
            // Any result other than the two option labels, such as Cancelar or a dismissed sheet,
            // returns without touching the photo.
            string choice = await PageDialogService.DisplayActionSheetAsync("Alterar foto", "Cancelar", null, "Tirar foto", "Galeria de fotos");

            if (choice != "Tirar foto" && choice != "Galeria de fotos")
            {
                return;
            }

            try
            {
                // Awaited before the helpers read IsCameraAvailable or IsPickPhotoSupported.
                await CrossMedia.Current.Initialize();

                // A cancelled camera or gallery keeps the photo picked before.
                if (choice == "Tirar foto")
                {
                    _fotoPath = await TakePhotoAsync() ?? _fotoPath;
                }
                else if (choice == "Galeria de fotos")
                {
                    _fotoPath = await PickPhotoAsync() ?? _fotoPath;
                }
            }
            catch (Exception e)
            {
                // Such as a camera or gallery permission the user refused.
                Crashes.TrackError(e);
                await ShowError();
            }

            // Also runs after an error, so the preview shows whichever photo is still pending, if
            // any.
            if (_fotoPath != null)
            {
                UserAvatar = _fotoPath;
            }
        }

        /// <summary>
        /// Yields the path CopyAndGetPath returns for the picked file. It yields null when the
        /// gallery is unsupported, after an error alert, or when the user cancels the picker.
        /// </summary>
        private async Task<string> PickPhotoAsync()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await ShowError("Não foi possível acessar a galeria");
                return default(string);
            }

            var mediaOptions = new PickMediaOptions()
            {
                PhotoSize = PhotoSize.Large,
                CompressionQuality = 92
            };

            // The path is read from the MediaFile before the using block disposes it.
            using (MediaFile file = await CrossMedia.Current.PickPhotoAsync(mediaOptions))
            {
                if (file == null)
                {
                    return default(string);
                }

                return _photoHelper.CopyAndGetPath(file.Path);
            }
        }

        /// <summary>
        /// Same contract as PickPhotoAsync, but for the camera, which here also allows cropping. It
        /// yields null when no camera is available, after an error alert, or when the capture is
        /// cancelled.
        /// </summary>
        private async Task<string> TakePhotoAsync()
        {
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await ShowError("Não foi possível ativar a câmera");
                return default(string);
            }

            var mediaOptions = new StoreCameraMediaOptions()
            {
                AllowCropping = true,
                CompressionQuality = 92,
                PhotoSize = PhotoSize.Large
            };

            using (MediaFile file = await CrossMedia.Current.TakePhotoAsync(mediaOptions))
            {
                if (file == null)
                {
                    return default(string);
                }

                return _photoHelper.CopyAndGetPath(file.Path);
            }
        }

        #region Bindable Properties

        /// <summary>
        /// Bound as the avatar image; it holds either the remote PhotoUrl loaded with the profile
        /// or the local path of a pending photo.
        /// </summary>
        public string UserAvatar
        {
            get { return _userAvatar; }
            set { SetProperty(ref _userAvatar, value); }
        }

        private string _nome;
        public string Nome
        {
            get { return _nome; }
            set
            {
                SetProperty(ref _nome, value);
                // Both name setters rebuild NomeCompleto. Trim removes the space left by a missing
                // part: Nome "Ana" with a null Sobrenome gives "Ana".
                NomeCompleto = $"{_nome} {_sobreNome}".Trim();
            }
        }

        private string _sobreNome;
        public string Sobrenome
        {
            get { return _sobreNome; }
            set
            {
                SetProperty(ref _sobreNome, value);
                NomeCompleto = $"{_nome} {_sobreNome}".Trim();
            }
        }

        private string _nomeCompleto;
        public string NomeCompleto
        {
            get { return _nomeCompleto; }
            set { SetProperty(ref _nomeCompleto, value); }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        private string _senha;
        public string Senha
        {
            get { return _senha; }
            set { SetProperty(ref _senha, value); }
        }

        private string _senhaConf;
        public string SenhaConf
        {
            get { return _senhaConf; }
            set { SetProperty(ref _senhaConf, value); }
        }

        /// <summary>
        /// Starts true, so a fresh page passes this part of the validation until something sets it
        /// false.
        /// </summary>
        private bool _nomeValido = true;
        public bool NomeValido
        {
            get { return _nomeValido; }
            set { SetProperty(ref _nomeValido, value); }
        }

        private bool _emailValido = true;
        public bool EmailValido
        {
            get { return _emailValido; }
            set { SetProperty(ref _emailValido, value); }
        }

        /// <summary>
        /// Starts false, so a non-blank Senha fails validation until the confirmation is marked
        /// valid.
        /// </summary>
        private bool _senhaConfValida;
        public bool SenhaConfValida
        {
            get { return _senhaConfValida; }
            set { SetProperty(ref _senhaConfValida, value); }
        }

        #endregion

        /// <summary>
        /// The event is published before _eventAggregator is cleared, because the field is needed
        /// to reach it.
        /// </summary>
        public void Destroy()
        {
            _userService = null;
            _photoHelper = null;
            _fileHelper = null;
            _alterarFotoCommand = null;
            _salvarCommand = null;
            _eventAggregator.GetEvent<DadosPessoaisPageDestroyed>().Publish();
            _eventAggregator = null;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// Every navigation to the page reloads the profile, overwriting unsaved edits in the
        /// fields; CarregarDados catches its own errors.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await CarregarDados();
        }

        /// <summary>
        /// The busy state is set before the call and cleared in finally, whether or not loading
        /// fails. Setting Nome and Sobrenome also recomputes NomeCompleto.
        /// </summary>
        private async Task CarregarDados()
        {
            Busy();

            try
            {
                Core.Models.User profile = await _userService.CarregarDados();

                Nome = profile.Name;
                Sobrenome = profile.LastName;
                Email = profile.Email;
                UserAvatar = profile.PhotoUrl;
            }
            catch (Exception)
            {
                await ShowError();
            }
            finally
            {
                NotBusy();
            }
        }
    }
}
