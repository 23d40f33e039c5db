/*
 * Checks the stores list. Stores are sorted by distance from the phone, ten a page, and the follow
 * buttons toggle on the server. A favourites view shows followed stores only, and back from a
 * store's page keeps that view. A failed page is asked for again on the next scroll.
 */
using System.Linq;
using VelraTor.Consumidor.Views;
using VelraTor.Core.Models;
using Xunit;

namespace VelraTor.Tests
{
    public class J14LojasTests : PhoneTest
    {
        /// <summary>Eight stores in São Paulo, far from the phone in Curitiba: twelve in all, two pages.</summary>
        private void LojasPaulistas()
        {
            // Ids run 11 to 18; store i sits at longitude -46.63 - i/100, e.g. -46.64 for store 1
            // and -46.71 for store 8, which puts store 1 farthest from the phone.
            foreach (var i in Enumerable.Range(1, 8))
                Server.Data.Empresas.Add(new Empresa { ID = 10 + i, Nome = "Loja Paulista " + i, Latitude = -23.55, Longitude = -46.63 - i / 100.0 });
        }

        [Fact]
        public void J14_StoresByDistance_FollowToggles_FavouritesOnlyFollowed_Paging_AndBackKeepsFavourites()
        {
            LojasPaulistas();
            Abrir(Demo);
            Do("tap md-store");
            Em<StoreListPage>();
            var lojas = Do("screen");
            Assert.Contains("list -: 10 rows", lojas);
            // By name Bazar Batel would come first; by distance from the phone Café Curitibano does.
            Assert.Contains("loja1.png | Café Curitibano | 4 seguidores | 9 ofertas | [Seguindo]\n  · picture https://mellanex.example/img/loja2.png | Bazar Batel", lojas.Replace("\r", ""));
            Assert.DoesNotContain("Loja Paulista 1 ", lojas);
            // The four seeded stores plus these eight make 12, so the second page adds 2 rows.
            Assert.Contains("list -: 12 rows", lojas = Do("scroll"));
            Assert.Contains("Loja Paulista 1 ", lojas); // the farthest

            Do("tap Seguir"); // Bazar Batel
            Do("tap Seguindo"); // Café Curitibano
            Mostra("Bazar Batel | 2 seguidores | 8 ofertas | [Seguindo]");
            Mostra("Café Curitibano | 4 seguidores | 9 ofertas | [Seguir]");
            Assert.True(Server.Data.Segue(1, 2));
            Assert.False(Server.Data.Segue(1, 1));

            // The favourites reload from the server, so the count includes the demo's follow and
            // reads 3, where the list row still showed 2.
            Assert.Contains("list -: 1 rows\n  · picture https://mellanex.example/img/loja2.png | Bazar Batel | 3 seguidores", Do("tap md-playlist-add-check").Replace("\r", ""));
            Do("tap Bazar Batel");
            Em<StoreDetailsPage>();
            // Back returns to the favourites view, still with one row, not to the full list.
            Assert.Contains("== StoreListPage \"Lojas preferidas\" ==\nlist -: 1 rows\n  · picture https://mellanex.example/img/loja2.png | Bazar Batel", Do("back").Replace("\r", ""));
        }

        [Fact]
        public void J14_APageThatFailed_IsAskedForAgainOnTheNextScroll()
        {
            LojasPaulistas();
            Abrir(Demo);
            Do("tap md-store");
            Mostra("list -: 10 rows");
            SemRede(() => Do("scroll"));
            Alertou("Não foi possível completar a operação.");
            Do("scroll");
            Mostra("list -: 12 rows");
        }
    }
}
