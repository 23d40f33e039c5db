/*
 * Builds a tabbed page with three HTML tabs in this order: about, terms of use and privacy. On iOS
 * only, it colours the tab bar text with the app's "Blue" resource and gives each tab an icon
 * name.
 */
using Plugin.Iconize;
using VelraTor.Core.Models;
using Xamarin.Forms;

namespace VelraTor.Consumidor.Views
{
    public class SobreTabbedPage : IconTabbedPage
    {
        public SobreTabbedPage()
        {
            Title = "Sobre o Mellanex";
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Throws if the application resources have no "Blue" entry.
                BarTextColor = (Color)Application.Current.Resources["Blue"];
            }

            CreatePages();
        }

        private void CreatePages()
        {
            // A plain HtmlPage is used for this tab, while the other two tabs have their own
            // subclasses.
            HtmlPage sobreMellanex = new HtmlPage("mellanex.html")
            {
                Title = "Sobre o Mellanex",
            };
            TermosUsoPage termosUso = new TermosUsoPage();
            PrivacidadePage privacidade = new PrivacidadePage();

            if (Device.RuntimePlatform == Device.iOS)
            {
                sobreMellanex.Icon = "md-info-outline";
                termosUso.Icon = "md-assignment";
                privacidade.Icon = "md-lock-outline";
            }

			Children.Add(sobreMellanex);
            Children.Add(termosUso);
            Children.Add(privacidade);
        }
    }
}
