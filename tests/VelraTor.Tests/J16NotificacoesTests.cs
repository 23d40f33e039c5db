/*
 * Drives the notifications flow from a push that opens the notifications list. Tapping each unread
 * entry must open its target page (comments or the offer) and mark it read on the server. The menu
 * badge and the bottom-bar red dot then follow the falling unread count.
 */
using System.Linq;
using NControl.Abstractions;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xamarin.Forms;
using Xunit;

namespace VelraTor.Tests
{
    public class J16NotificacoesTests : PhoneTest
    {
        [Fact]
        public void J16_PushOpensNotifications_TapMarksReadOnServer_UpdatesBadgeAndRedDot_AndOpensCommentsOrOffer()
        {
            Abrir(Demo);
            Do("push open_notifications=true");
            Em<NotificacoesPage>();
            Mostra("Carla comentou em Café espresso duplo | Não lida");
            Mostra("Café Curitibano publicou: Combo café da manhã | Não lida");
            Assert.True(PontoVermelho());

            Do("tap Carla comentou");
            Em<ComentariosPage>();
            Mostra("Recomendo o pão de queijo junto.");
            // Polls, because the count refreshes after navigation: two unread minus this one
            // leaves "1".
            Assert.True(Phone.WaitUntil(() => Badge() == "1"));
            Assert.True(Server.Data.Notificacoes.Single(n => n.Id == 2).Read);
            Do("back");

            Do("tap Combo café da manhã");
            Em<OfertaDetailPage>();
            Mostra("Café coado, suco de laranja");
            // With nothing unread, the badge becomes null rather than "0".
            Assert.True(Phone.WaitUntil(() => Badge() == null));
            Assert.Equal(0, Server.Data.NaoLidas(1));
            Assert.DoesNotContain("Não lida", Do("back"));
            Assert.True(Phone.WaitUntil(() => !PontoVermelho()));
        }

        private string Badge() => Phone.OnMain(() => ((MainMasterDetailPageViewModel)Phone.App.MainPage.BindingContext).MenuItems[0].Badge);

        /// <summary>
        /// The red dot is the single NControlView among the bottom menu's children, and its
        /// visibility is what is tested.
        /// </summary>
        private bool PontoVermelho() =>
            Phone.OnMain(() => Phone.Top.FindByName<BottomMenu>("bottomMenu").Children.OfType<NControlView>().Single().IsVisible);
    }
}
