/*
 * Checks a store's page. It covers the header count, follow and share, and the offers, followers,
 * about and location tabs, with a map pin centred on the store. Pull-to-refresh reloads the
 * current tab with server changes. The follower counter abbreviates thousands and millions in
 * pt-BR. A tab tapped while the offers load, or a refresh after the last page, still loads rows.
 */
using System.Linq;
using VelraTor.Api;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace VelraTor.Tests
{
    public class J15LojaTests : PhoneTest
    {
        /// <summary>More offers of Bazar Batel (store 2), which has eight.</summary>
        private void NovasOfertas(int quantas)
        {
            foreach (var i in Enumerable.Range(1, quantas))
                Server.Data.Ofertas.Add(new OfertaRow { Id = ApiData.NovoId(Server.Data.Ofertas, o => o.Id), EmpresaId = 2, Titulo = "Novidade " + i,
                    PrecoNormal = 20, PrecoPromocional = 15, QtdeEstoque = 5, CreatedAt = System.DateTime.UtcNow });
        }

        [Fact]
        public void J15_StorePage_HeaderFollowShare_AndItsOffersFollowersAboutAndLocationTabs()
        {
            Abrir(Demo);
            Do("tap md-store");
            Do("tap Bazar Batel");
            Em<StoreDetailsPage>();
            Mostra("8 ofertas");
            Mostra("2 seguidores");
            Do("tap Seguir");
            Mostra("[Seguindo]");
            Assert.True(Server.Data.Segue(1, 2));
            Do("tap Compartilhar");
            Assert.Contains(Phone.Log, l => l.StartsWith("share: ") && l.Contains("Bazar Batel") && l.Contains("/loja/2/"));

            Do("tap 2 curtidas"); // Tênis de corrida
            Mostra("[3 curtidas]");
            Assert.Contains(Server.Data.Curtidas, c => c.UsuarioId == 1 && c.OfertaId == 12);
            Do("tap Tênis de corrida");
            Em<OfertaDetailPage>();
            Do("back");

            Do("tap Seguidores");
            // The two seeded followers plus the demo's follow make 3, and the first row carries
            // user 1's picture.
            Mostra("3 seguidores");
            Mostra("· picture https://mellanex.example/img/u1.jpg | Ana Souza");
            Do("tap Sobre");
            Mostra("Roupas, calçados e acessórios para toda a família.");
            Do("tap Localização");
            Mostra("Avenida do Batel, 1550");
            Do("tap Ver no mapa");
            var pagina = Em<MapaPage>();
            var mapa = Phone.OnMain(() => pagina.FindByName<Map>("Mapa"));
            var loja = Server.Data.Empresa(2);
            var pin = Assert.Single(mapa.Pins);
            Assert.Equal(("Bazar Batel", loja.Latitude.Value, loja.Longitude.Value), (pin.Label, pin.Position.Latitude, pin.Position.Longitude));
            Assert.Equal(pin.Position, mapa.VisibleRegion.Center);
        }

        [Fact]
        public void J15_PullToRefresh_ReloadsTheTab_AndLeavesTheOtherTabsWorking()
        {
            Abrir(Demo);
            Do("tap md-store");
            Do("tap Bazar Batel");
            Em<StoreDetailsPage>();
            Do("refresh");
            Mostra("list ListView: 8 rows\n".Replace("\n", System.Environment.NewLine));
            Do("tap Seguidores");
            Mostra("list ListView: 2 rows");
            // The follow is added straight to the server's data, so only a real reload can bring
            // the count to 3.
            Server.Data.Seguindo.Add(new Seguimento { UsuarioId = 1, EmpresaId = 2 });
            Do("refresh");
            Mostra("3 seguidores");
            Mostra("list ListView: 3 rows\n".Replace("\n", System.Environment.NewLine));
        }

        [Fact]
        public void J15_FollowerCounter_999_Then1_5K_Then1_5M_InPtBR()
        {
            Abrir(Demo);
            Do("tap md-store");
            // Each pass gives store 4 followers with user ids from 100 upward: 999 stays as is,
            // 1500 becomes 1,5K and 1500000 becomes 1,5M, with a comma as the decimal mark.
            foreach (var (seguidores, texto) in new[] { (999, "999 seguidores"), (1500, "1,5K seguidores"), (1500000, "1,5M seguidores") })
            {
                // Clearing first stops the counts from adding up across passes.
                Server.Data.Seguindo.RemoveAll(s => s.EmpresaId == 4);
                Server.Data.Seguindo.AddRange(Enumerable.Range(100, seguidores).Select(u => new Seguimento { UsuarioId = u, EmpresaId = 4 }));
                Do("tap Ótica Campos Gerais");
                Em<StoreDetailsPage>();
                Mostra(texto);
                Do("back");
            }
        }

        [Fact]
        public void J15_ATabTappedWhileAnotherLoads_ShowsItsRows_AndARefreshAfterTheLastPageLoadsMoreAgain()
        {
            Abrir(Demo);
            Do("tap md-store");
            Do("tap Bazar Batel");
            Em<StoreDetailsPage>();
            Mostra("list ListView: 8 rows");
            // The offers are still on their way when Seguidores is tapped.
            var vm = Vm<StoreDetailsPageViewModel>();
            // Tab "2" is selected in the same main-thread call as the refresh, so the switch lands
            // while the offers are still loading.
            Phone.OnMain(() => { vm.RefreshCommand.Execute(); vm.ChangePageCommand.Execute("2"); });
            Phone.WaitQuiet();
            // The followers' two rows must be what the list shows, not the offers' eight.
            Mostra("list ListView: 2 rows" + System.Environment.NewLine);

            Do("tap Ofertas");
            Do("scroll"); // no page after the first
            NovasOfertas(12);
            // Store 2 now has 8 + 12 = 20 offers, so the refresh must clear the end-of-list mark
            // for the next scroll to load a second page.
            Do("refresh");
            Mostra("list ListView: 10 rows");
            Do("scroll");
            Mostra("list ListView: 20 rows");
        }
    }
}
