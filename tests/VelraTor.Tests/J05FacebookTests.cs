/*
 * Simulates Facebook sign-in results. With an e-mail, the server creates the user with the
 * Facebook id, first name and photo URL, the app stores a token for that user and the menu shows
 * the photo. An error alerts and stays home. A missing e-mail alerts and opens sign-up without
 * creating a user or storing a token.
 */
using System.Linq;
using VelraTor.Consumidor;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J05FacebookTests : PhoneTest
    {
        [Fact]
        public void J05_WithEmail_GetsServerToken_SavesAvatar_AndOpensOffers()
        {
            Abrir();
            Do("facebook fb-42 nora@exemplo.com Nora Lima https://fotos.example/nora.jpg");

            Em<OfertasPage>();
            Mostra("Café espresso duplo");
            var nora = Server.Data.PorEmail("nora@exemplo.com");
            Assert.Equal(("fb-42", "Nora", "https://fotos.example/nora.jpg"), (nora.FacebookId, nora.Name, nora.PhotoUrl));
            Assert.Equal(nora.Id, Server.Data.Tokens[SettingsManager.Get(SettingsKey.AccessToken)].UsuarioId);
            Do("tap menu");
            Mostra("[picture https://fotos.example/nora.jpg Nora Curitiba, PR Meus dados]");
        }

        [Fact]
        public void J05_WithoutEmail_AlertsAndOpensSignUp_AnErrorShowsItsAlert()
        {
            Abrir();
            var usuarios = Server.Data.Usuarios.Count;
            Do("facebook-error Login cancelado");
            Alertou("\"Login Facebook\": Login cancelado");
            Em<HomePage>();

            // The dash takes the e-mail's place, so this account arrives without one.
            Do("facebook fb-43 - Rui Alves");
            Alertou("Não foi possível obter o seu endereço de email no Facebook.");
            Em<CadastroPage>();
            Assert.Equal(usuarios, Server.Data.Usuarios.Count);
            Assert.Null(SettingsManager.Get(SettingsKey.AccessToken));
        }
    }
}
