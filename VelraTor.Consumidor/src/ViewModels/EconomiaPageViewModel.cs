/*
 * Shows the user's total savings as a text in reais. On each navigation to the page, Carregar asks
 * IEconomiaService for the amount and formats it with N2. On failure it logs the message, shows an
 * alert and keeps the previous text.
 */
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor.ViewModels
{
    public class EconomiaPageViewModel : ViewModelBase, INavigatedAware
    {
        private readonly ILoggerFacade _logger;
        private readonly IEconomiaService _economiaService;

        /// <summary>
        /// Initial text, formatted like a loaded value. N2 follows the current culture: 1234.5
        /// shows as "R$ 1,234.50" in the invariant culture.
        /// </summary>
        private string _valor = $"R$ {0:N2}";

        public EconomiaPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ILoggerFacade logger, IEconomiaService economiaService) : base(navigationService, pageDialogService)
        {
            _logger = logger;
            _economiaService = economiaService;
        }

        public string Valor
        {
            get { return _valor; }
            set { SetProperty(ref _valor, value); }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// async void navigation callback; Carregar catches every exception itself.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await Carregar();
        }

        private async Task Carregar()
        {
            try
            {
                decimal valorEconomia = await _economiaService.Carregar();
                Valor = $"R$ {valorEconomia:N2}";
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, Category.Exception, Priority.High);
                await ShowError("Não foi possível completar a operação.");
            }
        }
    }
}
