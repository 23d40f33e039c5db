/*
 * Covers sign-up from the home page. The links to the terms and privacy pages return to the form.
 * A valid form creates a user on the fake server whose password SenhaConfere accepts, and stores a
 * token the server issued for that user. The greeting page's button then resets navigation to the
 * offers, with the same menu, push token and profile saving as a signed-in user. The second test
 * checks that a taken e-mail shows the server's message, and that invalid fields alert without
 * creating a user or storing a token.
 */
using System.Linq;
using VelraTor.Consumidor;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using Xamarin.Forms;
using Xunit;

namespace VelraTor.Tests
{
    public class J02CadastroTests : PhoneTest
    {
        /// <summary>
        /// Fills the five sign-up fields; the surname is always Souza, so each test only varies
        /// name, both e-mails and password.
        /// </summary>
        private void Preencher(string nome, string email, string email2, string senha)
        {
            Do("type txtNome " + nome);
            Do("type txtSobrenome Souza");
            Do("type txtEmail " + email);
            Do("type txtEmail2 " + email2);
            Do("type txtSenha " + senha);
        }

        /// <summary>
        /// Reads the four validity flags on the main thread in the order name, e-mail,
        /// confirmation, password; the cast means the sign-up page must be on top when it is
        /// called.
        /// </summary>
        private bool[] Flags() => Phone.OnMain(() =>
        {
            var vm = (CadastroPageViewModel)Phone.Top.BindingContext;
            return new[] { vm.NomeValido, vm.EmailValido, vm.Email2Valido, vm.SenhaValida };
        });

        [Fact]
        public void J02_SignUp_RegistersAndGreets_LinksOpenTerms_SeeOffersResetsToOffers_SessionAsAfterSignIn()
        {
            Abrir();
            Do("tap Cadastre-se");
            Em<CadastroPage>();
            Do("tap Termos de uso");
            Em<TermosUsoPage>();
            Mostra("Ao usar o Mellanex");
            Do("back");
            Do("tap Política de privacidade");
            Em<PrivacidadePage>();
            Mostra("Guardamos seu nome");
            Do("back");

            Em<CadastroPage>();
            Preencher("Ana Maria", "ana@exemplo.com", "ana@exemplo.com", "segredo1");
            Assert.Equal(new[] { true, true, true, true }, Flags());
            Do("tap Cadastrar");

            Em<CadastroPageOK>();
            Mostra("OLÁ ANA MARIA!");
            Mostra("ana@exemplo.com");
            var ana = Server.Data.PorEmail("ana@exemplo.com");
            Assert.True(ana.SenhaConfere("segredo1"));
            // The token kept in settings must be a key in the server's token table that points at
            // the new user, not merely any stored value.
            Assert.Equal(ana.Id, Server.Data.Tokens[SettingsManager.Get(SettingsKey.AccessToken)].UsuarioId);

            Do("tap Ver ofertas");
            Em<OfertasPage>();
            Mostra("Café espresso duplo");
            // Nothing left behind the offers page.
            Assert.Equal((1, 0), Phone.OnMain(() => (Phone.Top.Navigation.NavigationStack.Count, Application.Current.MainPage.Navigation.ModalStack.Count)));

            // Signed in as after a sign-in: the name in the menu, the push token on the server,
            // and saving "Meus dados" without a new e-mail keeps the session.
            Do("tap menu");
            Mostra("[Ana Maria Curitiba, PR Meus dados]");
            Assert.True(Phone.WaitUntil(() => ana.PushToken == "phone-push-token"));
            Do("tap Meus dados");
            Do("type txtSobrenome Lima");
            Do("tap Salvar");
            Alertou("Dados atualizados com sucesso!");
            Em<DadosPessoaisPage>();
            Assert.Equal("Lima", ana.LastName);
        }

        [Fact]
        public void J02_TakenEmail_ShowsServersMessage_BadFields_ShowFieldCheckAlert()
        {
            Abrir();
            Do("tap Cadastre-se");
            var usuarios = Server.Data.Usuarios.Count;

            Preencher("Ana", Demo, Demo, "segredo1");
            Do("tap Cadastrar");
            Alertou("\"Atenção\": Este e-mail já está em uso.");
            Em<CadastroPage>();

            Preencher(" ", "ana@", "ana@x.com", "12345");
            // With a blank name, an e-mail without its domain, a confirmation that differs and a
            // five-character password, every flag is expected to be false.
            Assert.Equal(new[] { false, false, false, false }, Flags());
            Do("type txtEmail ana@x.com"); // the confirmation is checked again when the e-mail changes
            Assert.Equal(new[] { false, true, true, false }, Flags());
            Do("tap Cadastrar");
            Alertou("\"Erro\": Confira se preencheu os campos corretamente.");
            Em<CadastroPage>();
            // The rejected tap must neither add a user row nor leave an access token in settings.
            Assert.Equal(usuarios, Server.Data.Usuarios.Count);
            Assert.Null(SettingsManager.Get(SettingsKey.AccessToken));
        }
    }
}
