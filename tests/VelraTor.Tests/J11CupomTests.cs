/*
 * Checks taking a coupon from an offer. The first time, a share dialog comes first, and sharing
 * generates an available coupon. A coupon already held opens at once without sharing. A sold-out
 * offer hides the button. When another user takes the last unit in between, the server's message
 * shows and nothing is created.
 */
using System;
using System.Linq;
using VelraTor.Api;
using VelraTor.Consumidor.Views;
using VelraTor.Core.Models;
using Xunit;

namespace VelraTor.Tests
{
    public class J11CupomTests : PhoneTest
    {
        [Fact]
        public void J11_GetOffer_ShareDialogSharesThenTheCouponIsGeneratedAndShown()
        {
            Abrir(Demo);
            Do("tap Café espresso duplo");
            Do("tap Pegar cupom");
            Em<OfertaShareDialog>();
            Do("tap Compartilhar");

            // The logged share text must carry the store name and the offer's link, built from its
            // id and title.
            Assert.Contains("share: Confira essa grande oferta oferecida por Café Curitibano. Esta oferta está acabando, baixe o Mellanex e aproveite! " +
                "https://mellanex.example/ofertas/1/cafe-espresso-duplo", Phone.Log);
            Em<CupomDetailPage>();
            var cupom = Server.Data.Cupons.Single(c => c.UsuarioId == 1 && c.OfertaId == 1);
            Assert.Equal(CupomStatus.Disponivel, cupom.Status);
            Mostra("Cód: " + cupom.Codigo);
            Mostra("Café espresso duplo");
        }

        [Fact]
        public void J11_HeldCouponOpensAtOnce_SoldOutShowsTheServersMessage()
        {
            Abrir(Demo);
            Do("tap Cappuccino cremoso");
            Do("tap Pegar cupom");
            Em<CupomDetailPage>();
            Mostra("Cód: CX4T8N2B");
            Assert.DoesNotContain(Phone.Log, l => l.StartsWith("share:"));

            Do("tap Todas as ofertas");
            Do("tap Camiseta básica algodão"); // offer 10: both of its 2 in stock taken
            Mostra("Oferta esgotada");
            Assert.DoesNotContain("Pegar cupom", Phone.Screen());

            Do("back");
            // Marking coupon 4 as returned frees one of the offer's two units, so its page shows 1
            // available.
            Server.Data.Cupons.Single(c => c.Id == 4).Status = CupomStatus.Devolvido; // one given back...
            Do("tap Camiseta básica algodão");
            Mostra("1 disponíveis");
            // This row takes that unit after the page has loaded, so only the server sees the
            // offer as sold out when the coupon is requested.
            Server.Data.Cupons.Add(new CupomRow { Id = 99, Codigo = "ELISA001", UsuarioId = 5, OfertaId = 10, Status = CupomStatus.Disponivel,
                CreatedAt = DateTime.UtcNow, ExpiresAt = DateTime.UtcNow.AddDays(7) }); // ...and taken by someone else first
            Do("tap Pegar cupom");
            Do("tap Compartilhar");
            Alertou("Esta oferta está esgotada.");
            Em<OfertaDetailPage>();
            Assert.DoesNotContain(Server.Data.Cupons, c => c.UsuarioId == 1 && c.OfertaId == 10);
        }
    }
}
