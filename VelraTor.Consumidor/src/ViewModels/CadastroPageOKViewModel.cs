/*
 * Holds the data and navigation for the screen that confirms a completed sign-up. Prism calls
 * OnNavigatedTo with the "nome" and "email" parameters, and the bound Nome and Email properties
 * turn them into the greeting and the address shown. VerOfertasCommand resets navigation to the
 * offers page. The navigation service is injected once and kept for the commands to use.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;

namespace VelraTor.Consumidor.ViewModels
{
    public class CadastroPageOKViewModel : BindableBase, INavigatedAware
    {
        INavigationService _navigationService;

        DelegateCommand _verOfertasCommand;

        public CadastroPageOKViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // The command is built once here, so the VerOfertasCommand getter always returns the
            // same instance.
            _verOfertasCommand = new DelegateCommand(ExecuteVerOfertas);
        }

        private string _nome;
        public string Nome { 
            get { return _nome; }
            set { SetProperty(ref _nome, value); }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        public DelegateCommand VerOfertasCommand { get { return _verOfertasCommand; } }

        /// <summary>
        /// The leading "/" makes this an absolute Prism URI, so the navigation stack is replaced
        /// instead of pushing the offers page on top of the sign-up flow.
        /// </summary>
        async void ExecuteVerOfertas()
        {
            await _navigationService.NavigateAsync($"/{App.OfertasUrl}");
        }

        async void ExecuteFechar()
        {
            await _navigationService.NavigateAsync(@"/HomePage");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Expects the sender to pass both "nome" and "email". For example, "Ana" becomes "OLÁ
            // ANA!".
            var nome = parameters["nome"].ToString().ToUpper();
            Nome = $"OLÁ {nome}!";
            Email = parameters["email"].ToString();
        }

        ~CadastroPageOKViewModel()
        {
            _navigationService = null;
            _verOfertasCommand = null;
        }
    }
}
