/*
 * Binds the page to itself and exposes a command that opens the contact form address under the
 * configured API URL.
 */
using System;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class ContatoPage : ContentPage
    {
        public DelegateCommand ContactCommand { get; set; }

        public ContatoPage()
        {
            InitializeComponent();

            ContactCommand = new DelegateCommand(OpenContactPage);

            BindingContext = this;
        }

        private void OpenContactPage()
        {
            try
            {
                Device.OpenUri(new Uri($"{Config.API_URL}contactForm"));
            }
            catch
            {
                // Any exception from building or opening the URI ends in an alert instead of
                // propagating.
                DisplayAlert("Ops", "Não foi possível completar a operação.", "OK");
            }
        }
    }
}
