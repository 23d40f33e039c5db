/*
 * Covers two ways a session ends. A logout clears the stored token and notification counter. An
 * expired token makes the offers list alert and return to the home page.
 */
using System;
using VelraTor.Consumidor;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J20SessaoTests : PhoneTest
    {
        [Fact]
        public void J20_Logout_ClearsSettings_AndShowsHomePage()
        {
            Abrir(Demo);
            Em<OfertasPage>();
            Do("tap menu");
            Mostra("Notificações | 2");
            Do("tap Logout");

            Em<HomePage>();
            Assert.Null(SettingsManager.Get(SettingsKey.AccessToken));
            Assert.Null(SettingsManager.Get(SettingsKey.NotificationCounter));
            Do("back");
            Assert.True(Phone.HasQuit); // the offers page is no longer behind
        }

        [Fact]
        public void J20_ExpiredToken_OnTheOffersList_AlertsAndShowsHomePage()
        {
            var token = Token(Demo);
            // Expiring the token on the server before launch makes the app's first authenticated
            // request fail.
            Server.Data.Tokens[token].ExpiresAt = DateTime.UtcNow.AddMinutes(-1);
            // No email is passed, so only this expired token is stored, not a fresh one.
            Abrir(antes: () => SettingsManager.Set(SettingsKey.AccessToken, token));

            Alertou("\"Login\": Seu login expirou e está inválido. Você deve fazer o login novamente.");
            Em<HomePage>();
            Mostra("[Entrar]");
        }
    }
}
