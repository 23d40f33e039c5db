/*
 * Registration page code-behind: its constructor resolves the event aggregator from the app
 * container and subscribes to CadastroPageDestroyed. The handler for that event clears the
 * behaviors attached to the five form entries. A close tap pops this page off the modal stack.
 */
using Prism.Events;
using Prism.Ioc;
using System;
using VelraTor.Consumidor.Events;
using VelraTor.Controls.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class CadastroPage : ContentPage
    {
        private IEventAggregator _eventAggregator;

        public CadastroPage()
        {
            InitializeComponent();

            _eventAggregator = App.Instance.Container.Resolve<IEventAggregator>();
            _eventAggregator.GetEvent<CadastroPageDestroyed>().Subscribe(OnPageDestroy);
        }

        private void OnPageDestroy()
        {
            this.txtNome.Behaviors.Clear();
            this.txtSobrenome.Behaviors.Clear();
            this.txtEmail.Behaviors.Clear();
            this.txtEmail2.Behaviors.Clear();
            this.txtSenha.Behaviors.Clear();
        }

        private async void Close_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// The finalizer undoes the constructor's subscription and drops the aggregator reference.
        /// </summary>
        ~CadastroPage()
        {
            _eventAggregator.GetEvent<CadastroPageDestroyed>().Unsubscribe(OnPageDestroy);
            _eventAggregator = null;
        }
    }
}
