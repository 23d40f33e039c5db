/*
 * Checks the like button on the offers list, the offer detail and the store's offers tab. Each tap
 * toggles the demo user's like on the server. The count shown comes back from the server, so a
 * like added by another user in between shows up.
 */
using System.Linq;
using VelraTor.Api;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J08CurtirTests : PhoneTest
    {
        private bool DemoCurtiu(int oferta) => Server.Data.Curtidas.Any(c => c.UsuarioId == 1 && c.OfertaId == oferta);

        [Fact]
        public void J08_Heart_OnListDetailAndStoreTab_CountFromServer_SecondTapTogglesBack()
        {
            Abrir(Demo);
            Mostra("Café espresso duplo | Café Curitibano | De R$ 9,00 | Por R$ 6,50 | 28% OFF | [3 curtidas]");
            Server.Data.Curtidas.Add(new Curtida { UsuarioId = 5, OfertaId = 1 }); // someone else meanwhile

            Do("tap 3 curtidas");
            // The 3 shown, plus the other user's like and the demo's, gives 5; a second tap drops
            // the demo's like and gives 4.
            Mostra("28% OFF | [5 curtidas]");
            Assert.True(DemoCurtiu(1));
            Do("tap 5 curtidas");
            Mostra("28% OFF | [4 curtidas]");
            Assert.False(DemoCurtiu(1));

            Do("tap Café espresso duplo");
            Em<OfertaDetailPage>();
            Do("tap 4 curtidas");
            Mostra("[5 curtidas]");
            Assert.True(DemoCurtiu(1));

            Do("tap Ofertas da loja");
            Em<StoreDetailsPage>();
            Mostra("Café espresso duplo De R$ 9,00 Por R$ 6,50 28% OFF] | [5 curtidas]");
            Do("tap 5 curtidas");
            Mostra("28% OFF] | [4 curtidas]");
            Assert.False(DemoCurtiu(1));
        }
    }
}
