/*
 * Checks how the app opens. Signed out, it lands on the home carousel of four slides. With the
 * demo session it lands on offers, or on notifications when App.NotificationOpened is set, and it
 * reports the phone's push token to the fake server. Leaving home and coming back must not stop
 * the carousel.
 */
using VelraTor.Consumidor;
using VelraTor.Consumidor.Views;
using Xamarin.Forms;
using Xunit;

namespace VelraTor.Tests
{
    public class J01InicioTests : PhoneTest
    {
        [Fact]
        public void J01_SignedOut_ShowsHomePageWithFourSlides_AndTheCarouselMoves()
        {
            Abrir();

            Em<HomePage>();
            Mostra("carousel Slides 1/4: picture Slide1.jpg | picture ico_mark.png | Todas as lojas ao seu redor");
            Mostra("carousel Slides 2/4: picture Slide2.jpg | picture ico_gift.png | Todos os produtos que você procura!");
            Mostra("[Cadastre-se]");
        }

        [Fact]
        public void J01_StoredToken_OpensOffers_OrNotificationsFromAPush_AndSendsUnreadCountAndPushToken()
        {
            Abrir(Demo);

            Em<OfertasPage>();
            Mostra("Café espresso duplo");
            Assert.True(Phone.WaitUntil(() => DemoNoServidor.PushToken == "phone-push-token"));
            Do("tap menu");
            Mostra("Notificações | 2");

            Abrir(Demo, () => App.NotificationOpened = true);
            Em<NotificacoesPage>();
            Mostra("Carla comentou em Café espresso duplo");
        }

        [Fact]
        public void J01_LeftAndBackWithinASlide_TheCarouselMovesOnceAnInterval()
        {
            Abrir();
            var home = Em<HomePage>();
            Do("tap Entrar");
            Do("back");
            Em<HomePage>();
            var slides = Phone.OnMain(() => home.FindByName<CarouselView>("Slides"));
            var antes = Phone.OnMain(() => slides.Position);
            // After 5500 ms exactly one step is expected, so a carousel at position 3 must be at 0
            // through the modulo of the four slides.
            System.Threading.Thread.Sleep(5500);
            Assert.Equal((antes + 1) % 4, Phone.OnMain(() => slides.Position));
        }
    }
}
