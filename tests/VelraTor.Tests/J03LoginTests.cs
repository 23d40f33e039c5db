/*
 * Signs in with the demo account and checks three results: the offers page, a token the fake
 * server knows, and the user's name in the root page's view model. A wrong password must alert,
 * store no token and stay on the login page until its close button returns home.
 */
using VelraTor.Consumidor;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J03LoginTests : PhoneTest
    {
        [Fact]
        public void J03_SignIn_StoresToken_ShowsNameInMenu_AndOpensOffers()
        {
            Abrir();
            Do("tap Entrar");
            Em<LoginPage>();
            Do("type txtEmail " + Demo);
            Do("type txtSenha " + DemoSenha);
            Do("tap Entrar");

            Em<OfertasPage>();
            Mostra("Café espresso duplo");
            Assert.True(Server.Data.Tokens.ContainsKey(SettingsManager.Get(SettingsKey.AccessToken)));
            // The name is read on the main thread from the view model of the app's root
            // master-detail page, so a menu-only label would not satisfy it.
            Assert.Equal(DemoNoServidor.Name, Phone.OnMain(() => ((MainMasterDetailPageViewModel)((MainMasterDetailPage)Phone.App.MainPage).BindingContext).NomeUsuario));
        }

        [Fact]
        public void J03_WrongPassword_Alerts_StaysOnLogin_AndCloseGoesBack()
        {
            Abrir();
            Do("tap Entrar");
            Do("type txtEmail " + Demo);
            Do("type txtSenha errada");
            Do("tap Entrar");

            Alertou("Usuário e/ou senha inválidos");
            Em<LoginPage>();
            Assert.Null(SettingsManager.Get(SettingsKey.AccessToken));
            Do("tap Fechar");
            Em<HomePage>();
        }
    }
}
