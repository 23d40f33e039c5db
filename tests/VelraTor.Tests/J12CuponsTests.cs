/*
 * Checks the coupons list and the coupon page. The list has active and used tabs with their
 * totals, ten rows a page, and sharing of a used coupon. The coupon page shows validity, code,
 * store address, phones and one map pin centred on the store, with links to the store and to all
 * offers. The second test checks that the list opened from an offer or from the coupon page lands
 * on the active tab.
 */
using System;
using System.Linq;
using VelraTor.Api;
using VelraTor.Consumidor.Views;
using VelraTor.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace VelraTor.Tests
{
    public class J12CuponsTests : PhoneTest
    {
        [Fact]
        public void J12_MyCoupons_TabsWithTotals_Paging_Share_AndTheCouponPageWithStoreAndPin()
        {
            // Eleven more active coupons, older than the seed's, so the active tab has two pages.
            foreach (var oferta in Enumerable.Range(4, 11))
                Server.Data.Cupons.Add(new CupomRow { Id = 100 + oferta, Codigo = "EXTRA" + oferta, UsuarioId = 1, OfertaId = oferta,
                    Status = CupomStatus.Disponivel, CreatedAt = DateTime.UtcNow.AddDays(-3), ExpiresAt = DateTime.UtcNow.AddDays(4) });
            Abrir(Demo);
            Do("tap menu");
            Do("tap Cupons");
            Em<CupomListPage>();
            // The seed's one active coupon plus offers 4 through 14 gives 12 active; Range(4, 11)
            // counts eleven values from 4.
            Mostra("[Ativos 12]");
            Mostra("[Usados 1]");
            Mostra("list ListView: 10 rows");
            // Twelve active coupons make a first page of 10 and a second of 2.
            Assert.Contains("list ListView: 12 rows", Do("scroll"));

            Do("tap Usados");
            Mostra("Cód: PQ7K2M9A");
            Do("tap Compartilhar");
            Assert.Contains(Phone.Log, l => l.StartsWith("share: ") && l.Contains("/ofertas/3/"));

            Do("tap Ativos");
            Do("tap Cappuccino cremoso");
            var pagina = Em<CupomDetailPage>();
            var cupom = Server.Data.Cupons.Single(c => c.Codigo == "CX4T8N2B");
            // The dates are formatted dd/MM/yyyy from the server row, so the check holds whatever
            // day the test runs.
            Mostra($"Validade deste cupom: {cupom.CreatedAt:dd/MM/yyyy} a {cupom.ExpiresAt:dd/MM/yyyy}");
            Mostra("Cód: CX4T8N2B");
            Mostra("Rua XV de Novembro, 700, Centro");
            Mostra("Tel: (41) 3222-1010 / (41) 99876-1010");
            var loja = Server.Data.Empresa(1);
            var mapa = Phone.OnMain(() => pagina.FindByName<Map>("StoreMap"));
            var pin = Assert.Single(mapa.Pins);
            Assert.Equal(("Café Curitibano", loja.Latitude.Value, loja.Longitude.Value), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));
            // The map must be centred on the pin, not merely contain it.
            Assert.Equal(pin.Position, mapa.VisibleRegion.Center);

            Do("tap Ofertas da loja");
            Em<StoreDetailsPage>();
            Mostra("9 ofertas");
            Do("back");
            Do("tap Todas as ofertas");
            Em<OfertasPage>();
            Mostra("Café espresso duplo");
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J12_CouponsOpenedFromAnOfferOrItsCoupon_ShowTheActiveTab()
        {
            // The offer page hands its search criteria on under "filter", the coupon pages' tab key.
            Abrir(Demo);
            Do("tap Cappuccino cremoso");
            Em<OfertaDetailPage>();
            Do("tap md-loyalty");
            Em<CupomListPage>();
            Mostra("Cód: CX4T8N2B");

            Do("tap md-local-offer");
            Do("tap Cappuccino cremoso");
            Do("tap Pegar cupom");
            Em<CupomDetailPage>();
            Do("tap menu");
            Do("tap Cupons");
            Em<CupomListPage>();
            Mostra("Cód: CX4T8N2B");
            // The used coupon's code must be absent, which shows that the used tab is not the one
            // displayed.
            Assert.DoesNotContain("PQ7K2M9A", Phone.Screen());
        }
    }
}
