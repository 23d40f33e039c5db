/*
 * Code-behind that only loads the XAML layout of a page derived from KbPage instead of
 * ContentPage.
 */
using Prism.Events;
using VelraTor.Consumidor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelraTor.Consumidor.Views
{
    public partial class ComentariosPage : KbPage
    {
        private IEventAggregator _eventAggregator;

        public ComentariosPage()
        {
            InitializeComponent();
        }
    }
}
