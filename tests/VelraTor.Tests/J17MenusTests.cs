/*
 * Checks the side menu's header and notification badge for a signed-in user. It then checks that
 * every menu entry and every bottom tab brings up its page, judged by how the screen dump starts
 * after each tap.
 */
using VelraTor.Consumidor;
using VelraTor.Consumidor.ViewModels;
using Xunit;

namespace VelraTor.Tests
{
    public class J17MenusTests : PhoneTest
    {
        [Fact]
        public void J17_SideMenuShowsUserCityAndBadge_EachItemOpensItsPage_AndBottomTabsSwitchPages()
        {
            const string foto = "https://mellanex.example/img/u1.jpg";
            Abrir(Demo, () => { SettingsManager.Set(SettingsKey.NomeUsuario, "Ana"); SettingsManager.Set(SettingsKey.FotoUsuario, foto); }); // as the sign-in left them
            var menu = Do("tap menu");
            Assert.Contains($"[picture {foto} Ana Curitiba, PR Meus dados]", menu);
            Mostra("· Notificações | 2"); // once the count arrives
            Assert.Equal(foto, Phone.OnMain(() => ((MainMasterDetailPageViewModel)Phone.App.MainPage.BindingContext).FotoUsuario));
            Do("back"); // closes the menu

            // Each pair is a menu label and the page the screen dump must start with. Both store
            // entries open StoreListPage and are told apart only by their quoted title.
            foreach (var (item, pagina) in new[] { ("Meus dados", "DadosPessoaisPage"), ("Notificações", "NotificacoesPage"),
                ("Cupons", "CupomListPage"), ("Lojas", "StoreListPage \"Lojas\""), ("Lojas Preferidas", "StoreListPage \"Lojas preferidas\""),
                ("Minha Economia", "EconomiaPage"), ("Fale Conosco", "ContatoPage"), ("Sobre o Mellanex", "HtmlPage"), ("Ofertas", "OfertasPage") })
            {
                Do("tap menu");
                Assert.StartsWith("== " + pagina, Do("tap " + item));
            }

            // Bottom tabs are tapped by their icon names, with no reopening of the menu between
            // them.
            foreach (var (aba, pagina) in new[] { ("md-playlist-add-check", "StoreListPage \"Lojas preferidas\""), ("md-store", "StoreListPage \"Lojas\""),
                ("md-loyalty", "CupomListPage"), ("md-notifications", "NotificacoesPage"), ("md-local-offer", "OfertasPage") })
                Assert.StartsWith("== " + pagina, Do("tap " + aba));
        }
    }
}
