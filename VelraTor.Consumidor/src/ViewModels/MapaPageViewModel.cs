/*
 * Backs a map page for one store. OnNavigatedTo takes the Empresa passed under "store" and
 * publishes it through EnderecoLojaCarregado. On leaving, the store's ID and the tab "4" are added
 * to the parameters handed to the next page.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using VelraTor.Consumidor.Events;
using VelraTor.Core.Models;

namespace VelraTor.Consumidor.ViewModels
{
    public class MapaPageViewModel : BindableBase, INavigatedAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationService _navigationService;

        private Empresa _empresa;

        public MapaPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
        }

        public DelegateCommand CloseCommand
        {
            // GoBackAsync is not awaited, so the command returns at once.
            get { return new DelegateCommand(() => { _navigationService.GoBackAsync(); }); }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Relies on OnNavigatedTo having set _empresa before the page is left.
            parameters.Add("storeId", _empresa.ID);
            parameters.Add("tab", "4");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _empresa = (Empresa)parameters["store"];
            _eventAggregator.GetEvent<EnderecoLojaCarregado>().Publish(_empresa);
        }
    }
}
