/*
 * Personal-data page code-behind that subscribes to DadosPessoaisPageDestroyed through the app's
 * event aggregator and, when that event arrives, clears the behaviors of its name, email and
 * password entries.
 */
using Prism.Events;
using Prism.Ioc;
using VelraTor.Consumidor.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class DadosPessoaisPage : ContentPage
    {
        private IEventAggregator _eventAggregator;

        public DadosPessoaisPage()
        {
            InitializeComponent();

            _eventAggregator = App.Instance.Container.Resolve<IEventAggregator>();
            _eventAggregator.GetEvent<DadosPessoaisPageDestroyed>().Subscribe(OnPageDestroyed);
        }

        private void OnPageDestroyed()
        {
            this.txtNome.Behaviors.Clear();
            this.txtSobrenome.Behaviors.Clear();
            this.txtEmail.Behaviors.Clear();
            
            this.Senha.Behaviors.Clear();
            this.txtSenhaConf.Behaviors.Clear();

            // Unsubscribing inside the handler means later events no longer reach this page, and
            // the aggregator reference is released.
            _eventAggregator.GetEvent<DadosPessoaisPageDestroyed>().Unsubscribe(OnPageDestroyed);
            _eventAggregator = null;
        }
    }
}
