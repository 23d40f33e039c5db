/*
 * Runs Core's services over real HTTP against an ApiServer that InitializeAsync starts and
 * DisposeAsync stops. xUnit builds a new instance of the class for each test, so every test gets
 * its own server and its own writable `_server.Data`. Tests read results both from what the
 * services return and from `_server.Data`. Some tests also write to `_server.Data` directly to
 * stand in for actions the services cannot do. `Cliente` builds anonymous or bearer clients, and
 * `Entrar` chains a password grant into an authorized client, so most tests begin with `await
 * Entrar()`.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using VelraTor.Api;
using VelraTor.Core.Models;
using VelraTor.Core.Services;
using Xunit;

namespace VelraTor.Tests
{
    /// <summary>
    /// Core's services against the server stand-in, started in-process on a free port for each
    /// test, so every test begins from seed.json. The demo consumer (user 1) holds a used coupon
    /// of offer 3 and an active one of offer 2, follows store 1 and has two unread notifications.
    /// </summary>
    public class ApiServicesTests : IAsyncLifetime
    {
        /// <summary>
        /// With these credentials, `Entrar` and the password grant log in as user 1, as the first
        /// test checks against the server's token table.
        /// </summary>
        private const string Demo = "demo@mellanex.example";
        private const string DemoSenha = "demo1234";

        // The demo's own neighbourhood: Curitiba's centre. The Ponta Grossa store is ~100 km away.
        private const double Lat = -25.4284, Lng = -49.2733;

        /// <summary>
        /// Assigned in InitializeAsync before each test body runs, so tests can use
        /// `_server.BaseUrl` and `_server.Data` freely.
        /// </summary>
        private ApiServer _server;

        public async Task InitializeAsync() => _server = await ApiServer.StartAsync();

        public async Task DisposeAsync() => await _server.DisposeAsync();

        /// <summary>
        /// Each call builds a new HttpClient on the server's base address. Without a token it sends
        /// no Authorization header, which sign-up, password reset and the avatar download rely on.
        /// </summary>
        private HttpClient Cliente(string token = null)
        {
            var client = new HttpClient { BaseAddress = new Uri(_server.BaseUrl) };
            if (token != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        /// <summary>
        /// A property, not a field: each read builds a new AuthService over a new anonymous client.
        /// </summary>
        private AuthService Auth => new AuthService(Cliente(), "YOUR_API_CLIENT_ID", "YOUR_API_CLIENT_SECRET");

        /// <summary>
        /// Password grant followed by an authorized client. If GetToken returns an error instead of
        /// throwing, as it does for an empty password, AccessToken is null and Cliente gives an
        /// anonymous client.
        /// </summary>
        private async Task<HttpClient> Entrar(string email = Demo, string senha = DemoSenha) =>
            Cliente((await Auth.GetToken(email, senha)).AccessToken);

        [Fact]
        public async Task Auth_PasswordGrant_WrongPasswordThrows_OtherFailureReturnsError_FacebookCreatesConsumer()
        {
            var token = await Auth.GetToken(Demo, DemoSenha);
            Assert.Null(token.Error);
            // `_server.Data.Tokens` maps each issued access token to its user, so this checks
            // which account the grant logged into.
            Assert.Equal(1, _server.Data.Tokens[token.AccessToken].UsuarioId);

            var errada = await Assert.ThrowsAsync<APIInvalidCredentialsException>(() => Auth.GetToken(Demo, "errada"));
            Assert.Equal("invalid_credentials", errada.Error);

            // An empty password is not treated as a wrong one: GetToken returns a token object
            // whose Error is invalid_request and whose AccessToken is null, with no exception.
            var semSenha = await Auth.GetToken(Demo, "");
            Assert.Equal("invalid_request", semSenha.Error);
            Assert.Null(semSenha.AccessToken);

            // The Facebook login returns a usable token for an account that did not exist before,
            // and that account's Type reads "user".
            var facebook = await Auth.AuthenticateWithFacebook("fb-77", "rita@exemplo.com", "Rita", "Alves");
            var rita = await new UserService(Cliente(facebook.AccessToken)).CarregarDados();
            Assert.Equal(("Rita", "Alves", "user"), (rita.Name, rita.LastName, rita.Type));
        }

        [Fact]
        public async Task User_SignUp_UpdateKeepsPasswordWhenNull_PhotoUploadedAndServed_PushToken()
        {
            await new UserService(Cliente()).Cadastrar("Júlia", "Reis", "julia@exemplo.com", "segredo1", UserType.User);
            var julia = new UserService(await Entrar("julia@exemplo.com", "segredo1"));

            // Called with null for the last two arguments. The old password still getting a token
            // below shows the stored password was kept.
            await julia.Atualizar("Júlia", "Reis Lima", "julia@exemplo.com", null, null);
            Assert.Equal("Reis Lima", (await julia.CarregarDados()).LastName);
            Assert.Null((await Auth.GetToken("julia@exemplo.com", "segredo1")).Error);

            // The byte overload uploads the image and returns a URL. That URL is stored as
            // PhotoUrl and gives back the same three bytes without a token. The string overload
            // below just returns the URL it is given.
            var url = await julia.SalvarAvatar(new byte[] { 1, 2, 3 });
            Assert.Equal(url, (await julia.CarregarDados()).PhotoUrl);
            Assert.Equal(new byte[] { 1, 2, 3 }, await Cliente().GetByteArrayAsync(url));
            Assert.Equal("https://exemplo.com/j.jpg", await julia.SalvarAvatar("https://exemplo.com/j.jpg"));

            await julia.AtualizarPushToken("push-1");
            // The server keeps CPF and CEP as digits only: "123.456.789-09" is stored as
            // "12345678909".
            await julia.SalvarDadosFaturamento("123.456.789-09", "80020-000", "12");
            var salva = _server.Data.PorEmail("julia@exemplo.com");
            Assert.Equal(("push-1", "12345678909", "80020000"), (salva.PushToken, salva.Cpf, salva.Cep));

            // The reset finds the account even with the e-mail in a different case, and records
            // exactly one password request for it.
            await new UserService(Cliente()).ReiniciarSenha("JULIA@exemplo.com");
            Assert.Equal(salva.Id, _server.Data.PedidosSenha.Single().UsuarioId);
        }

        [Fact]
        public async Task StatusMapping_UnknownToken401_UnknownThing404_TakenEmail422()
        {
            // A bearer token the server never issued is refused with
            // APIInvalidCredentialsException, whose Error is invalid_token.
            var expirado = await Assert.ThrowsAsync<APIInvalidCredentialsException>(
                () => new OfertaService(Cliente("desconhecido")).CarregarPaginado(new OfertaSearchParam()));
            Assert.Equal("invalid_token", expirado.Error);

            var demo = await Entrar();
            // Both an unknown e-mail for a reset and an unknown store id come back as
            // APINotFoundException.
            await Assert.ThrowsAsync<APINotFoundException>(() => new UserService(Cliente()).ReiniciarSenha("ninguem@exemplo.com"));
            await Assert.ThrowsAsync<APINotFoundException>(() => new EmpresaService(demo).CarregarDetalhes(999));

            // APIValidationException carries per-field messages in Errors and uses the field's
            // message as its Message.
            var tomado = await Assert.ThrowsAsync<APIValidationException>(
                () => new UserService(Cliente()).Cadastrar("Outra", Demo, "segredo2", UserType.User));
            Assert.Equal(new[] { "Este e-mail já está em uso." }, tomado.Errors["email"]);
            Assert.Equal("Este e-mail já está em uso.", tomado.Message);

            // Changing the demo account's e-mail to one another account already uses fails with an
            // error on the email field.
            var atualizar = await Assert.ThrowsAsync<APIValidationException>(
                () => new UserService(demo).Atualizar("Ana", "bruno@mellanex.example", null));
            Assert.True(atualizar.Errors.ContainsKey("email"));
        }

        [Fact]
        public async Task Ofertas_LastPageNearby_DistanceSearchAndOrder_LikeToggles_RemovedIsNull()
        {
            var ofertas = new OfertaService(await Entrar());

            // With coordinates, 24 offers over 3 pages and 4 on the last page give a page size of
            // 10 (10 + 10 + 4). Without coordinates the total is 27.
            var ultima = await ofertas.CarregarPaginado(new OfertaSearchParam { Page = 3, Latitude = Lat, Longitude = Lng });
            Assert.Equal((3, 3, 24, 4), (ultima.CurrentPage, ultima.LastPage, ultima.Total, ultima.Data.Count));
            Assert.Equal(27, (await ofertas.CarregarPaginado(new OfertaSearchParam())).Total);

            // A 1 km radius around the demo's centre leaves 9 offers, all from the one store
            // there.
            var perto = await ofertas.CarregarPaginado(new OfertaSearchParam { DistanceKm = 1, Latitude = Lat, Longitude = Lng });
            Assert.Equal(9, perto.Total);
            Assert.All(perto.Data, o => Assert.Equal("Café Curitibano", o.Empresa.Nome));

            // The search gives exactly one result, offer 25, so the requested order cannot affect
            // this check.
            var busca = await ofertas.CarregarPaginado(new OfertaSearchParam { Search = "oculos", OrderBy = OfertaSearchOrder.HighestPrice });
            Assert.Equal(new[] { 25 }, busca.Data.Select(o => o.ID));

            // LowestPrice is checked by comparing the first page's promotional prices with an
            // ascending sort of the same list.
            var precos = (await ofertas.CarregarPaginado(new OfertaSearchParam { OrderBy = OfertaSearchOrder.LowestPrice })).Data.Select(o => o.PrecoPromocional).ToList();
            Assert.Equal(precos.OrderBy(p => p), precos);

            // Like returns the new count, one above the starting value. Dislike returns the count
            // back to its start. In between, Curtiu reads true and a like row for user 1 and offer
            // 1 exists on the server.
            var antes = (await ofertas.Carregar(1)).Curtidas;
            Assert.Equal(antes + 1, await ofertas.Like(1));
            Assert.True((await ofertas.CarregarComEmpresa(1)).Curtiu);
            Assert.Contains(_server.Data.Curtidas, c => c.UsuarioId == 1 && c.OfertaId == 1);
            Assert.Equal(antes, await ofertas.Dislike(1));

            // An unknown offer id gives null from CarregarComEmpresa, whereas an unknown store id
            // makes CarregarDetalhes throw.
            Assert.Null(await ofertas.CarregarComEmpresa(28));
        }

        [Fact]
        public async Task Comentarios_NewestFirstWithAuthors_SendingNotifiesTheOtherCommenters()
        {
            var comentarios = new ComentarioService(await Entrar());

            // The recent-comments call returns the total, 14, together with only the 5 newest
            // comments, each with its author loaded.
            var (total, recentes) = await comentarios.CarregarRecentes(1, 1);
            Assert.Equal(14, total);
            Assert.Equal(5, recentes.Count);
            Assert.Equal(recentes.OrderByDescending(c => c.CreatedAt), recentes);
            Assert.All(recentes, c => Assert.NotNull(c.Usuario.Name));

            // Sent on offer 1 as a reply to comment 3, which the stored row's ComentarioId
            // confirms. The next page shows it first, with the total up from 14 to 15.
            var enviado = await comentarios.Enviar("Também quero!", 1, 3);
            var pagina = await comentarios.Carregar(1, 1);
            Assert.Equal((15, enviado.ID, "Ana"), (pagina.Item1, pagina.Item2[0].ID, pagina.Item2[0].Usuario.Name));
            Assert.Equal(3, _server.Data.Comentarios.Single(c => c.Id == enviado.ID).ComentarioId);

            // The new comment notifies users 2 to 6, the other people in the thread, and not the
            // sender, user 1.
            var avisados = _server.Data.Notificacoes.Where(n => n.Event == "new_comment" && n.RemetenteId == 1 && n.OfertaId == 1).Select(n => n.UsuarioId);
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, avisados.OrderBy(id => id));
        }

        [Fact]
        public async Task Cupons_GeneratedThenHeld_TotalsAndScopes_HeldOrSoldOutIs422WithMessage()
        {
            var cupons = new CupomService(await Entrar());
            // Before Gerar, the demo holds no coupon for offer 5, so Carregar returns null instead
            // of throwing.
            Assert.Null(await cupons.Carregar(5));

            var novo = await cupons.Gerar(5);
            // The code is 8 characters drawn from A–Z and 2–9. Expiry is 7 days after creation,
            // compared to 3 decimal places of a day.
            Assert.Matches("^[A-Z2-9]{8}$", novo.Codigo);
            Assert.Equal((CupomStatus.Disponivel, 5), (novo.Status, novo.Oferta.ID));
            Assert.Equal(7, (novo.ExpiresAt - novo.CreatedAt).TotalDays, 3);
            Assert.Equal(novo.Codigo, (await cupons.Carregar(5)).Codigo);

            var total = await cupons.TotalPorUsuario();
            // The active count is 2: the new coupon plus seed coupon 2. The used count is 1: seed
            // coupon 1. The "ativos" list puts the new coupon before coupon 2.
            Assert.Equal((2, 1), (total.Ativos, total.Usados));
            Assert.Equal(new[] { novo.ID, 2 }, (await cupons.CarregarPorUsuario(1, "ativos")).Data.Select(c => c.ID));
            Assert.Equal(new[] { 1 }, (await cupons.CarregarPorUsuario(1, "usados")).Data.Select(c => c.ID));

            // A second coupon for the same offer and a sold-out offer are both rejected with a 422
            // and a readable Message.
            var tenho = await Assert.ThrowsAsync<APIValidationException>(() => cupons.Gerar(5));
            Assert.Equal("Você já tem um cupom desta oferta.", tenho.Message);
            var esgotada = await Assert.ThrowsAsync<APIValidationException>(() => cupons.Gerar(10));
            Assert.Equal("Esta oferta está esgotada.", esgotada.Message);
        }

        [Fact]
        public async Task Economia_IsNormalMinusPromotionalPriceOfEachUsedCoupon()
        {
            var economia = new EconomiaService(await Entrar());
            // Savings sum normal minus promotional price over used coupons only. At the start only
            // the seed's used coupon counts: 12 − 8 = 4.
            Assert.Equal(12m - 8m, await economia.Carregar());

            // Writing the status straight into server state makes coupon 2 count as used, so
            // savings become 4 + (14 − 10.5) = 7.5.
            _server.Data.Cupons.Single(c => c.Id == 2).Status = CupomStatus.Usado; // the store redeems the active one
            Assert.Equal(12m - 8m + 14m - 10.5m, await economia.Carregar());
        }

        [Fact]
        public async Task Empresas_NearestFirst_FollowUnfollow_Favourites_Details_Followers()
        {
            var http = await Entrar();
            var empresas = new EmpresaService(http);

            // From Santa Felicidade: itself, Batel (~5.8 km), the centre (~6.5 km), Ponta Grossa (~100 km).
            var santaFelicidade = await empresas.CarregarPaginadoAsync(1, false, new[] { -25.4036, -49.3289 });
            Assert.Equal(new[] { 3, 2, 1, 4 }, santaFelicidade.Data.Select(e => e.ID));

            Assert.False(await empresas.Following(3));
            await empresas.Follow(3);
            Assert.True(await empresas.Following(3));

            // With true and no coordinates, the page lists only followed stores: seed store 1 and
            // the newly followed store 3, each marked IsFollowing.
            var preferidas = await empresas.CarregarPaginadoAsync(1, true, null);
            Assert.Equal(new[] { 1, 3 }, preferidas.Data.Select(e => e.ID));
            Assert.All(preferidas.Data, e => Assert.True(e.IsFollowing));

            var detalhes = await empresas.CarregarDetalhes(3);
            // Store 3 now reports 3 followers, a count that includes the follow made above.
            Assert.Equal(("Santa Felicidade", 7, 3), (detalhes.Empresa.Bairro, detalhes.Ofertas, detalhes.Seguidores));

            var seguidores = await new SeguidorService(http).CarregarPaginado(3);
            Assert.Equal(new[] { "Ana Souza", "Carla Mendes", "Elisa Prado" }, seguidores.Data.Select(s => s.Name));

            // Unfollow removes the follow row from server state, not just the flag.
            await empresas.Unfollow(3);
            Assert.DoesNotContain(_server.Data.Seguindo, s => s.UsuarioId == 1 && s.EmpresaId == 3);
        }

        [Fact]
        public async Task Notificacoes_NewestFirstWithSenderAndOffer_ReadingLowersTheUnreadCount()
        {
            var notificacoes = new UserNotificationService(await Entrar());
            // The unread count starts at 2, the seed's two unread notifications.
            Assert.Equal(2, await notificacoes.NaoLidas());

            var lista = await notificacoes.Carregar();
            // Notification ids come back as 3, 1, 2, so the order follows something other than id.
            Assert.Equal(new[] { 3, 1, 2 }, lista.Select(n => n.Id));

            var oferta = lista[0];
            Assert.Equal(("new_offer", 5, "Café Curitibano"), (oferta.Event, oferta.Oferta.ID, oferta.Oferta.Empresa.Nome));
            var comentario = lista.Single(n => n.Event == "new_comment");
            Assert.Equal((1, "user"), (comentario.OfertaId, comentario.Remetente.Type));

            // Ler marks the notification read on the server and returns the new unread count, 2 −
            // 1 = 1.
            Assert.Equal(1, await notificacoes.Ler(oferta.Id));
            Assert.True(_server.Data.Notificacoes.Single(n => n.Id == oferta.Id).Read);
        }
    }

    public class UFServiceTests
    {
        /// <summary>
        /// Matching ignores accents, case and surrounding spaces. "Pará" and "Paraná" map to
        /// different codes, so this is a whole-name match, not a prefix match. An unknown name or
        /// null gives null.
        /// </summary>
        [Theory]
        [InlineData("São Paulo", "SP")]
        [InlineData("sao paulo", "SP")]
        [InlineData(" Paraná ", "PR")]
        [InlineData("Pará", "PA")]
        [InlineData("Mato Grosso do Sul", "MS")]
        [InlineData("Lisboa", null)]
        [InlineData(null, null)]
        public void ObterSiglaEstado_NameWithOrWithoutAccents_UnknownIsNull(string estado, string sigla)
        {
            Assert.Equal(sigla, new UFService().ObterSiglaEstado(estado));
        }
    }
}
