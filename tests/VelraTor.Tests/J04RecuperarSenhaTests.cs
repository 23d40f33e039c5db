/*
 * Checks password recovery from the login page. A known e-mail shows the confirmation and leaves
 * exactly one request for the demo user on the fake server, with no alert. An unknown e-mail
 * alerts and records none.
 */
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J04RecuperarSenhaTests : PhoneTest
    {
        /// <summary>
        /// Starts signed out and reaches the recovery page through the login page before submitting
        /// the given e-mail.
        /// </summary>
        private void AbrirRecuperar(string email)
        {
            Abrir();
            Do("tap Entrar");
            Do("tap Esqueci minha senha");
            Em<RecuperarSenhaPage>();
            Do("type txtEmail " + email);
            Do("tap Recuperar senha");
        }

        [Fact]
        public void J04_KnownEmail_ShowsTheConfirmation_AndTheServerHoldsTheRequest()
        {
            AbrirRecuperar(Demo);

            Mostra("Enviamos para o seu e-mail as instruções para criar uma nova senha.");
            Assert.Equal(DemoNoServidor.Id, Assert.Single(Server.Data.PedidosSenha).UsuarioId);
            Assert.Empty(Alertas);
        }

        [Fact]
        public void J04_UnknownEmail_AlertsUserNotFound()
        {
            AbrirRecuperar("ninguem@exemplo.com");

            Alertou("Usuário não encontrado com este email.");
            Assert.DoesNotContain("Enviamos para", Phone.Screen());
            Assert.Empty(Server.Data.PedidosSenha);
        }
    }
}
