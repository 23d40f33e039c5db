/*
 * Checks that Contact opens the server's contactForm address outside the app, and that this
 * address serves a posting form. Also checks that About shows its text and switches to the terms
 * and privacy pages.
 */
using System.Linq;
using System.Net.Http;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J19ContatoTests : PhoneTest
    {
        [Fact]
        public void J19_ContactOpensTheServersForm_AndAboutShowsItsThreePages()
        {
            Abrir(Demo);
            Do("tap menu");
            Do("tap Fale Conosco");
            Em<ContatoPage>();
            Do("tap Enviar mensagem");
            // Exactly one "open " entry must be logged. Cutting its five-character prefix leaves
            // the opened address.
            var aberto = Assert.Single(Phone.Log, l => l.StartsWith("open ")).Substring(5);
            Assert.Equal(Server.BaseUrl + "contactForm", aberto);
            Assert.Contains("<form method=\"post\" action=\"contactForm\">", new HttpClient().GetStringAsync(aberto).Result);

            Do("tap menu");
            Do("tap Sobre o Mellanex");
            Mostra("O Mellanex mostra as ofertas das lojas perto de você.");
            Do("tap Termos de uso");
            Mostra("Ao usar o Mellanex você concorda");
            Do("tap Privacidade");
            Mostra("Guardamos seu nome, e-mail e foto");
        }
    }
}
