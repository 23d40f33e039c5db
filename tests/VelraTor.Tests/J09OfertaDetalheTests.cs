/*
 * Checks the offer detail page: prices, discount, stock, store and the first five of fourteen
 * comments. It also covers a description cut with Mais.../Menos... and the photo gallery. A
 * removed offer, opened from a notification or from the list, alerts and stays on the page it came
 * from. An offer with no normal price shows 0% without errors.
 */
using System.Linq;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J09OfertaDetalheTests : PhoneTest
    {
        /// <summary>
        /// Joins expected lines with the platform's newline so a multi-line block of the screen can
        /// be matched in one call.
        /// </summary>
        private static string Linhas(params string[] linhas) => string.Join(System.Environment.NewLine, linhas);

        /// <summary>
        /// The exact alert for a removed offer, counted in the alert log by the second test.
        /// </summary>
        private const string Removida = "alert \"Não encontrada\": A oferta acessada não está mais disponível. [OK]";

        [Fact]
        public void J09_Detail_ShowsPricesStockStoreAndFiveComments_DescriptionToggles_GalleryOpens()
        {
            Abrir(Demo);
            Do("tap Café espresso duplo");

            Em<OfertaDetailPage>();
            // 28% OFF comes from 9,00 down to 6,50: a cut of 2,50 is 27.8%, shown rounded to the
            // nearest whole percent.
            Mostra(Linhas("Café espresso duplo", "De R$ 9,00", "Por R$ 6,50", "28% OFF", "40 disponíveis", "Dois shots de espresso"));
            Mostra(Linhas("biscoito amanteigado da casa. Vale...", "[Mais...]"));
            Mostra(Linhas("Café Curitibano", "[Ofertas da loja]")); // the store
            Mostra("(14) Comentários");
            Mostra("list -: 5 rows");

            Do("tap Mais...");
            Mostra(Linhas("Vale para consumo no local.", "[Menos...]"));
            Do("tap Menos...");
            Mostra(Linhas("Vale...", "[Mais...]"));

            Do("tap Ver fotos");
            Em<OfertaImagesPage>();
            Mostra("list -: 2 rows");
            Assert.Equal(new[] { "https://mellanex.example/img/o1a.jpg", "https://mellanex.example/img/o1b.jpg" }, Vm<OfertaImagesPageViewModel>().Images);
            Do("tap Fechar");
            Em<OfertaDetailPage>();
            Mostra("(14) Comentários");
        }

        [Fact]
        public void J09_RemovedOffer_AlertsAndGoesBack_FromANotificationOrTheList()
        {
            Abrir(Demo);
            Do("tap md-notifications");
            Do("tap Kit chimarrão"); // offer 28, removed since
            Assert.Contains(Removida, Alertas);
            Em<NotificacoesPage>();

            Do("tap md-local-offer");
            Em<OfertasPage>();
            Server.Data.Oferta(2).Removida = true;
            Do("tap Cappuccino cremoso");
            // Two matching alerts are expected: the earlier one from the notification and this one
            // from the list.
            Assert.Equal(2, Alertas.Count(a => a == Removida));
            Em<OfertasPage>();
        }

        [Fact]
        public void J09_AnOfferWithoutNormalPrice_ShowsNoDiscount()
        {
            Server.Data.Oferta(1).PrecoNormal = 0;
            Abrir(Demo);
            Mostra("Café espresso duplo | Café Curitibano | De R$ 0,00 | Por R$ 6,50 | 0% OFF");
            Do("tap Café espresso duplo");
            Em<OfertaDetailPage>();
            Mostra("0% OFF");
            Assert.Empty(Phone.Errors);
        }
    }
}
