// Stand-in for the app's REST server (Config.API_URL), which cannot be had: an ASP.NET Core
// minimal API on 127.0.0.1 answering, under /api/, the calls Core's services make, computed from
// the data in ApiData. `dotnet run` serves http://127.0.0.1:5080 (--urls changes it); tests start
// it in-process with StartAsync on a free port.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using VelraTor.Core;
using VelraTor.Core.Extensions;
using VelraTor.Core.Models;

namespace VelraTor.Api;

public sealed class ApiServer : IAsyncDisposable
{
    private const int PorPagina = 10;
    private const int DiasCupom = 7;
    /// <summary>How long a new token lasts: API_TOKEN_SECONDS (environment) seconds, else 30 days.</summary>
    private static readonly TimeSpan DuracaoToken = int.TryParse(Environment.GetEnvironmentVariable("API_TOKEN_SECONDS"), out var s)
        ? TimeSpan.FromSeconds(s) : TimeSpan.FromDays(30);
    private static readonly JsonSerializerSettings Formato = new() { NullValueHandling = NullValueHandling.Ignore };

    private readonly WebApplication _app;
    /// <summary>One request at a time, so handlers need no locks over Data.</summary>
    private readonly SemaphoreSlim _vez = new(1, 1);

    private ApiServer(string[] args, string url, ApiData data = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls(url ?? builder.Configuration["urls"] ?? "http://127.0.0.1:5080");

        _app = builder.Build();
        Data = data ?? ApiData.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

        _app.Use(async (context, next) =>
        {
            await _vez.WaitAsync();
            try { await next(context); }
            finally { _vez.Release(); }
        });

        Mapear(_app.MapGroup("/api").DisableAntiforgery());
    }

    public ApiData Data { get; }

    /// <summary>The API URL clients use as BaseAddress, such as "http://127.0.0.1:5080/api/".</summary>
    public string BaseUrl => _app.Urls.First().TrimEnd('/') + "/api/";

    /// <summary>data: what to serve, such as a stopped server's (a network failure in a test); else seed.json.</summary>
    public static async Task<ApiServer> StartAsync(int port = 0, ApiData data = null)
    {
        var server = new ApiServer(Array.Empty<string>(), $"http://127.0.0.1:{port}", data);
        await server._app.StartAsync();
        return server;
    }

    public static async Task Main(string[] args)
    {
        await using var server = new ApiServer(args, null);
        await server._app.StartAsync();
        Console.WriteLine($"VelraTor API stand-in at {server.BaseUrl} (demo@mellanex.example / demo1234); Ctrl+C stops.");
        await server._app.WaitForShutdownAsync();
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    private void Mapear(RouteGroupBuilder api)
    {
        api.MapPost("oauth/token", (IFormCollection f) =>
        {
            if (!ClienteValido(f)) return Erro401("invalid_client", "Cliente da API não reconhecido.");
            if (f["grant_type"] != "password") return Resposta(new { error = "unsupported_grant_type", message = "Use o grant password." }, 400);
            if (string.IsNullOrEmpty(f["username"]) || string.IsNullOrEmpty(f["password"]))
                return Resposta(new { error = "invalid_request", message = "Informe e-mail e senha." }, 400);

            var usuario = Data.PorEmail(f["username"]);
            if (usuario == null || !usuario.SenhaConfere(f["password"])) return Erro401("invalid_credentials", "Usuário e/ou senha inválidos.");
            return NovoToken(usuario);
        });

        api.MapPost("auth/facebook", (IFormCollection f) =>
        {
            string facebookId = f["facebook_id"], email = f["email"];
            if (!ClienteValido(f)) return Erro401("invalid_client", "Cliente da API não reconhecido.");
            if (string.IsNullOrWhiteSpace(facebookId)) return Invalido("facebook_id", "Informe o id do Facebook.");
            if (!EmailValido(email)) return Invalido("email", "Informe um e-mail válido.");

            var usuario = Data.Usuarios.FirstOrDefault(u => u.FacebookId == facebookId) ?? Data.PorEmail(email);
            if (usuario == null)
            {
                usuario = new Usuario { Id = ApiData.NovoId(Data.Usuarios, u => u.Id), Name = f["first_name"], LastName = f["last_name"], Email = email.Trim(), Type = User.UserType };
                usuario.Username = NomeDeUsuario(usuario.Email);
                Data.Usuarios.Add(usuario);
            }

            usuario.FacebookId = facebookId;
            return NovoToken(usuario);
        });

        api.MapPost("users", (IFormCollection f) =>
        {
            var erros = ValidarConta(f, null);
            if (erros.Count > 0) return Invalido(erros);

            var usuario = new Usuario { Id = ApiData.NovoId(Data.Usuarios, u => u.Id), Type = f["type"] };
            Preencher(usuario, f);
            usuario.Username = NomeDeUsuario(usuario.Email);
            Data.Usuarios.Add(usuario);
            return Resposta(Data.ParaUser(usuario), 201);
        });

        api.MapPost("password/reset", (IFormCollection f) =>
        {
            if (string.IsNullOrWhiteSpace(f["email"])) return Invalido("email", "Informe o e-mail.");
            var usuario = Data.PorEmail(f["email"]);
            if (usuario == null) return NaoEncontrado("Usuário não encontrado com este e-mail.");

            Data.PedidosSenha.Add(new PedidoSenha { UsuarioId = usuario.Id, CreatedAt = DateTime.UtcNow });
            return Resposta(new { message = $"Enviamos para {usuario.Email} as instruções para criar uma nova senha." });
        });

        api.MapGet("contactForm", () => Html("Fale conosco",
            "<form method=\"post\" action=\"contactForm\">" +
            "<p><label>Nome<br><input name=\"nome\" required></label></p>" +
            "<p><label>E-mail<br><input name=\"email\" type=\"email\" required></label></p>" +
            "<p><label>Assunto<br><input name=\"assunto\"></label></p>" +
            "<p><label>Mensagem<br><textarea name=\"mensagem\" rows=\"6\" required></textarea></label></p>" +
            "<p><button type=\"submit\">Enviar</button></p></form>"));

        api.MapPost("contactForm", (IFormCollection f) =>
        {
            var contato = f.ToDictionary(x => x.Key, x => x.Value.ToString());
            contato["recebido_em"] = DateTime.UtcNow.ToString("O");
            Data.Contatos.Add(contato);
            return Html("Obrigado!", $"<p>Obrigado, {WebUtility.HtmlEncode(f["nome"])}! Recebemos sua mensagem e responderemos em breve.</p>");
        });

        api.MapGet("files/{nome}", (string nome) =>
            Data.Arquivos.TryGetValue(nome, out var arquivo) ? Results.File(arquivo.Bytes, arquivo.ContentType) : NaoEncontrado("Arquivo não encontrado."));

        // Everything below belongs to the signed-in user: a valid bearer token is required.
        var eu = api.MapGroup("").AddEndpointFilter(async (context, next) =>
        {
            var cabecalho = context.HttpContext.Request.Headers.Authorization.ToString();
            if (!cabecalho.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return Erro401("unauthenticated", "Faça o login para continuar.");

            if (!Data.Tokens.TryGetValue(cabecalho[7..].Trim(), out var token) || token.ExpiresAt <= DateTime.UtcNow || Data.Usuario(token.UsuarioId) is not { } usuario)
                return Erro401("invalid_token", "Seu login expirou ou é inválido.");

            context.HttpContext.Items[nameof(Usuario)] = usuario;
            return await next(context);
        });

        eu.MapGet("user", (HttpContext h) => Resposta(Data.ParaUser(Eu(h))));

        eu.MapPut("user", (HttpContext h, IFormCollection f) =>
        {
            var erros = ValidarConta(f, Eu(h));
            if (erros.Count > 0) return Invalido(erros);
            Preencher(Eu(h), f);
            return Resposta(Data.ParaUser(Eu(h)));
        });

        eu.MapPost("user/avatar", async (HttpContext h, IFormCollection f) =>
        {
            var usuario = Eu(h);
            string url = f["url"];

            if (f.Files["avatar"] is { Length: > 0 } foto)
            {
                using var bytes = new MemoryStream();
                await foto.CopyToAsync(bytes);
                var nome = $"avatar-{usuario.Id}-{Guid.NewGuid():N}{Path.GetExtension(foto.FileName)}";
                Data.Arquivos[nome] = new Arquivo { ContentType = foto.ContentType ?? "application/octet-stream", Bytes = bytes.ToArray() };
                usuario.PhotoUrl = $"{h.Request.Scheme}://{h.Request.Host}/api/files/{nome}";
            }
            else if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https")
            {
                usuario.PhotoUrl = url;
            }
            else
            {
                return Invalido("avatar", "Envie a foto ou o endereço dela.");
            }

            return Resposta(new { photo_url = usuario.PhotoUrl });
        });

        eu.MapPut("user/push-token", (HttpContext h, IFormCollection f) =>
        {
            if (string.IsNullOrWhiteSpace(f["token"])) return Invalido("token", "Informe o token do push.");
            Eu(h).PushToken = f["token"];
            return Results.NoContent();
        });

        eu.MapPut("user/faturamento", (HttpContext h, IFormCollection f) =>
        {
            string cpf = Digitos(f["cpf"]), cep = Digitos(f["cep"]), numero = f["numero"];
            var erros = new Dictionary<string, string[]>();
            if (cpf.Length != 11) erros["cpf"] = ["Informe os 11 dígitos do CPF."];
            if (cep.Length != 8) erros["cep"] = ["Informe os 8 dígitos do CEP."];
            if (string.IsNullOrWhiteSpace(numero)) erros["numero"] = ["Informe o número."];
            if (erros.Count > 0) return Invalido(erros);

            var usuario = Eu(h);
            (usuario.Cpf, usuario.Cep, usuario.Numero) = (cpf, cep, numero.Trim());
            return Results.NoContent();
        });

        eu.MapGet("ofertas", (HttpContext h, int? page, string search, string order, int? distance, double? lat, double? lng,
            [FromQuery(Name = "store_id")] int? storeId) =>
        {
            var usuario = Eu(h);
            var temPosicao = lat != null && lng != null;
            double Km(OfertaRow o) => temPosicao ? Distancia(Data.Empresa(o.EmpresaId), lat.Value, lng.Value) : 0;

            var ofertas = Data.Ofertas.Where(o => !o.Removida && (storeId == null || o.EmpresaId == storeId));
            if (!string.IsNullOrWhiteSpace(search))
            {
                var termo = SemAcento(search.Trim());
                ofertas = ofertas.Where(o => SemAcento($"{o.Titulo} {o.Descricao} {Data.Empresa(o.EmpresaId)?.Nome}").Contains(termo));
            }
            if (temPosicao && distance > 0) ofertas = ofertas.Where(o => Km(o) <= distance);

            var ordenadas = order switch
            {
                "lowest_price" => ofertas.OrderBy(o => o.PrecoPromocional),
                "highest_price" => ofertas.OrderByDescending(o => o.PrecoPromocional),
                _ when temPosicao => ofertas.OrderBy(Km),
                _ => ofertas.OrderByDescending(o => o.CreatedAt),
            };
            return Resposta(Paginar(ordenadas.ThenBy(o => o.Id), page, o => Data.ParaOferta(o, usuario.Id)));
        });

        eu.MapGet("ofertas/{id:int}", (HttpContext h, int id, string include) =>
            Data.Oferta(id) is { } oferta ? Resposta(Data.ParaOferta(oferta, Eu(h).Id, include == "empresa")) : OfertaNaoEncontrada());

        eu.MapPost("ofertas/{id:int}/like", (HttpContext h, int id) => Curtir(Eu(h), id, true));
        eu.MapDelete("ofertas/{id:int}/like", (HttpContext h, int id) => Curtir(Eu(h), id, false));

        eu.MapGet("ofertas/{id:int}/comentarios", (int id, int? page, [FromQuery(Name = "per_page")] int? perPage) =>
        {
            if (Data.Oferta(id) == null) return OfertaNaoEncontrada();
            var comentarios = Data.Comentarios.Where(c => c.OfertaId == id).OrderByDescending(c => c.CreatedAt).ThenByDescending(c => c.Id);
            return Resposta(Paginar(comentarios, page, Data.ParaComentario, Math.Clamp(perPage ?? PorPagina, 1, 50)));
        });

        eu.MapPost("ofertas/{id:int}/comentarios", (HttpContext h, int id, IFormCollection f) =>
        {
            var usuario = Eu(h);
            var oferta = Data.Oferta(id);
            if (oferta == null) return OfertaNaoEncontrada();

            var mensagem = f["mensagem"].ToString().Trim();
            if (mensagem.Length == 0) return Invalido("mensagem", "Escreva o comentário.");
            int? respondido = int.TryParse(f["comentario_id"], out var pai) ? pai : null;
            if (respondido != null && !Data.Comentarios.Any(c => c.Id == respondido && c.OfertaId == id))
                return Invalido("comentario_id", "O comentário respondido não é desta oferta.");

            var comentario = new ComentarioRow
            {
                Id = ApiData.NovoId(Data.Comentarios, c => c.Id), OfertaId = id, UsuarioId = usuario.Id,
                ComentarioId = respondido, Mensagem = mensagem, CreatedAt = DateTime.UtcNow,
            };

            // The others who commented on this offer hear of it.
            foreach (var outro in Data.Comentarios.Where(c => c.OfertaId == id && c.UsuarioId != usuario.Id).Select(c => c.UsuarioId).Distinct().ToList())
            {
                Data.Notificacoes.Add(new NotificacaoRow
                {
                    Id = ApiData.NovoId(Data.Notificacoes, n => n.Id), UsuarioId = outro, RemetenteId = usuario.Id, Event = "new_comment",
                    OfertaId = id, Title = "Novo comentário", Body = $"{usuario.Name} comentou em {oferta.Titulo}", CreatedAt = comentario.CreatedAt,
                });
            }

            Data.Comentarios.Add(comentario);
            return Resposta(Data.ParaComentario(comentario), 201);
        });

        eu.MapGet("ofertas/{id:int}/cupom", (HttpContext h, int id) =>
            CupomAtivo(Eu(h), id) is { } cupom ? Resposta(Data.ParaCupom(cupom)) : NaoEncontrado("Você não tem cupom ativo desta oferta."));

        eu.MapPost("ofertas/{id:int}/cupom", (HttpContext h, int id) =>
        {
            var usuario = Eu(h);
            var oferta = Data.Oferta(id);
            if (oferta == null) return OfertaNaoEncontrada();
            if (CupomAtivo(usuario, id) != null) return Invalido("oferta_id", "Você já tem um cupom desta oferta.");
            if (oferta.QtdeEstoque - Data.Vendidos(id) <= 0) return Invalido("oferta_id", "Esta oferta está esgotada.");

            var agora = DateTime.UtcNow;
            var cupom = new CupomRow
            {
                Id = ApiData.NovoId(Data.Cupons, c => c.Id), Codigo = Data.NovoCodigo(), UsuarioId = usuario.Id, OfertaId = id,
                Status = CupomStatus.Disponivel, CreatedAt = agora, ExpiresAt = agora.AddDays(DiasCupom),
            };
            Data.Cupons.Add(cupom);
            return Resposta(Data.ParaCupom(cupom), 201);
        });

        eu.MapGet("cupons", (HttpContext h, int? page, string scope) =>
        {
            var usuario = Eu(h);
            var cupons = Data.Cupons
                .Where(c => c.UsuarioId == usuario.Id && (scope == "ativos" ? c.Ativo : c.Status == CupomStatus.Usado))
                .OrderByDescending(c => c.CreatedAt);
            return Resposta(Paginar(cupons, page, Data.ParaCupom));
        });

        eu.MapGet("cupons/total", (HttpContext h) =>
        {
            var meus = Data.Cupons.Where(c => c.UsuarioId == Eu(h).Id).ToList();
            return Resposta(new TotalCupomResult { Ativos = meus.Count(c => c.Ativo), Usados = meus.Count(c => c.Status == CupomStatus.Usado) });
        });

        eu.MapGet("economia", (HttpContext h) =>
        {
            var usados = Data.Cupons.Where(c => c.UsuarioId == Eu(h).Id && c.Status == CupomStatus.Usado);
            return Resposta(new { economia = usados.Select(c => Data.Ofertas.First(o => o.Id == c.OfertaId)).Sum(o => o.PrecoNormal - o.PrecoPromocional) });
        });

        eu.MapGet("empresas", (HttpContext h, int? page, string preferidas, double? lat, double? lng) =>
        {
            var usuario = Eu(h);
            var empresas = Data.Empresas.Where(e => preferidas is not ("1" or "true") || Data.Segue(usuario.Id, e.ID));
            var ordenadas = lat != null && lng != null
                ? empresas.OrderBy(e => Distancia(e, lat.Value, lng.Value))
                : empresas.OrderBy(e => e.Nome);
            return Resposta(Paginar(ordenadas, page, e => Data.ParaEmpresaSeguindo(e, usuario.Id)));
        });

        eu.MapGet("empresas/{id:int}", (int id) => Data.Empresa(id) is { } empresa
            ? Resposta(new EmpresaDetalhes { Empresa = empresa, Ofertas = Data.TotalOfertas(id), Seguidores = Data.Seguidores(id) })
            : LojaNaoEncontrada());

        eu.MapGet("empresas/{id:int}/follow", (HttpContext h, int id) =>
            Data.Empresa(id) == null ? LojaNaoEncontrada() : Resposta(new { following = Data.Segue(Eu(h).Id, id) }));
        eu.MapPost("empresas/{id:int}/follow", (HttpContext h, int id) => Seguir(Eu(h), id, true));
        eu.MapDelete("empresas/{id:int}/follow", (HttpContext h, int id) => Seguir(Eu(h), id, false));

        eu.MapGet("empresas/{id:int}/seguidores", (int id, int? page) =>
        {
            if (Data.Empresa(id) == null) return LojaNaoEncontrada();
            var seguidores = Data.Seguindo.Where(s => s.EmpresaId == id).Select(s => Data.Usuario(s.UsuarioId)).Where(u => u != null)
                .OrderBy(u => u.NomeCompleto).ThenBy(u => u.Id);
            return Resposta(Paginar(seguidores, page, u => new Seguidor { Username = u.Username, Name = u.NomeCompleto, PhotoUrl = u.PhotoUrl }));
        });

        eu.MapGet("notificacoes", (HttpContext h) =>
        {
            var usuario = Eu(h);
            return Resposta(Data.Notificacoes.Where(n => n.UsuarioId == usuario.Id)
                .OrderByDescending(n => n.CreatedAt).ThenByDescending(n => n.Id).Select(Data.ParaNotificacao).ToList());
        });

        eu.MapGet("notificacoes/nao-lidas", (HttpContext h) => Resposta(new { nao_lidas = Data.NaoLidas(Eu(h).Id) }));

        eu.MapPost("notificacoes/{id:int}/ler", (HttpContext h, int id) =>
        {
            var usuario = Eu(h);
            var notificacao = Data.Notificacoes.FirstOrDefault(n => n.Id == id && n.UsuarioId == usuario.Id);
            if (notificacao == null) return NaoEncontrado("Notificação não encontrada.");
            notificacao.Read = true;
            return Resposta(new { nao_lidas = Data.NaoLidas(usuario.Id) });
        });
    }

    private static Usuario Eu(HttpContext h) => (Usuario)h.Items[nameof(Usuario)];

    private bool ClienteValido(IFormCollection f) => Data.Clientes.Any(c => c.Id == f["client_id"] && c.Secret == f["client_secret"]);

    private IResult NovoToken(Usuario usuario) => Resposta(new
    {
        access_token = Data.NovoToken(usuario.Id, DuracaoToken), token_type = "Bearer", expires_in = (int)DuracaoToken.TotalSeconds,
    });

    private CupomRow CupomAtivo(Usuario usuario, int ofertaId) =>
        Data.Cupons.Where(c => c.UsuarioId == usuario.Id && c.OfertaId == ofertaId && c.Ativo).MaxBy(c => c.CreatedAt);

    private IResult Curtir(Usuario usuario, int ofertaId, bool curtir)
    {
        if (Data.Oferta(ofertaId) == null) return OfertaNaoEncontrada();
        Data.Curtidas.RemoveAll(c => c.UsuarioId == usuario.Id && c.OfertaId == ofertaId);
        if (curtir) Data.Curtidas.Add(new Curtida { UsuarioId = usuario.Id, OfertaId = ofertaId });
        return Resposta(new { likes = Data.Curtidas.Count(c => c.OfertaId == ofertaId) });
    }

    private IResult Seguir(Usuario usuario, int empresaId, bool seguir)
    {
        if (Data.Empresa(empresaId) == null) return LojaNaoEncontrada();
        Data.Seguindo.RemoveAll(s => s.UsuarioId == usuario.Id && s.EmpresaId == empresaId);
        if (seguir) Data.Seguindo.Add(new Seguimento { UsuarioId = usuario.Id, EmpresaId = empresaId });
        return Resposta(new { following = seguir, followers = Data.Seguidores(empresaId) });
    }

    /// <summary>
    /// The field errors of a sign-up (atual null: every field required) or of a profile update
    /// (only the fields sent are checked).
    /// </summary>
    private Dictionary<string, string[]> ValidarConta(IFormCollection f, Usuario atual)
    {
        var erros = new Dictionary<string, string[]>();
        bool Checar(string campo) => atual == null || f.ContainsKey(campo);
        string email = f["email"].ToString().Trim();

        if (Checar("name") && string.IsNullOrWhiteSpace(f["name"])) erros["name"] = ["Informe o nome."];
        if (Checar("email") && !EmailValido(email)) erros["email"] = ["Informe um e-mail válido."];
        else if (Checar("email") && Data.PorEmail(email) is { } dono && dono != atual) erros["email"] = ["Este e-mail já está em uso."];
        if (Checar("password") && f["password"].ToString().Length < 6) erros["password"] = ["A senha deve ter pelo menos 6 caracteres."];
        if (atual == null && f["type"] != User.UserType && f["type"] != User.StoreType) erros["type"] = ["Tipo de conta inválido."];
        return erros;
    }

    private static void Preencher(Usuario usuario, IFormCollection f)
    {
        if (f.ContainsKey("name")) usuario.Name = f["name"].ToString().Trim();
        if (f.ContainsKey("last_name")) usuario.LastName = f["last_name"].ToString().Trim();
        if (f.ContainsKey("email")) usuario.Email = f["email"].ToString().Trim();
        if (f.ContainsKey("mobile")) usuario.Mobile = f["mobile"];
        if (f.ContainsKey("password")) usuario.DefinirSenha(f["password"]);
    }

    private string NomeDeUsuario(string email)
    {
        var inicio = email.Split('@')[0].ToLowerInvariant();
        var nome = inicio;
        for (var i = 2; Data.Usuarios.Any(u => u.Username == nome); i++) nome = inicio + i;
        return nome;
    }

    private static PagedResult<T> Paginar<TRow, T>(IEnumerable<TRow> linhas, int? page, Func<TRow, T> modelo, int porPagina = PorPagina)
    {
        var todas = linhas.ToList();
        var pagina = Math.Max(page ?? 1, 1);
        return new PagedResult<T>
        {
            CurrentPage = pagina,
            LastPage = Math.Max(1, (todas.Count + porPagina - 1) / porPagina),
            Total = todas.Count,
            Data = todas.Skip((pagina - 1) * porPagina).Take(porPagina).Select(modelo).ToList(),
        };
    }

    /// <summary>Kilometres along the Earth's surface (haversine); a store without coordinates is endlessly far.</summary>
    private static double Distancia(Empresa empresa, double lat, double lng)
    {
        if (empresa?.Latitude == null || empresa.Longitude == null) return double.MaxValue;

        static double Rad(double graus) => graus * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(empresa.Latitude.Value - lat) / 2), 2)
              + Math.Cos(Rad(lat)) * Math.Cos(Rad(empresa.Latitude.Value)) * Math.Pow(Math.Sin(Rad(empresa.Longitude.Value - lng) / 2), 2);
        return 2 * 6371 * Math.Asin(Math.Sqrt(a));
    }

    private static string SemAcento(string texto) => texto.ToLowerInvariant().RemoverAcentos();

    private static string Digitos(string texto) => new((texto ?? "").Where(char.IsAsciiDigit).ToArray());

    private static bool EmailValido(string email) => email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    private static IResult Resposta(object corpo, int status = 200) =>
        Results.Content(JsonConvert.SerializeObject(corpo, Formato), "application/json", Encoding.UTF8, status);

    private static IResult Html(string titulo, string corpo) => Results.Content(
        $"<!DOCTYPE html><html lang=\"pt-BR\"><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\">" +
        $"<title>{titulo}</title></head><body><h1>{titulo}</h1>{corpo}</body></html>", "text/html", Encoding.UTF8);

    private static IResult Erro401(string error, string message) => Resposta(new { error, message }, 401);

    private static IResult NaoEncontrado(string message) => Resposta(new { message }, 404);

    private static IResult OfertaNaoEncontrada() => NaoEncontrado("A oferta não existe ou foi removida.");

    private static IResult LojaNaoEncontrada() => NaoEncontrado("Loja não encontrada.");

    private static IResult Invalido(string campo, string mensagem) => Invalido(new Dictionary<string, string[]> { [campo] = [mensagem] });

    private static IResult Invalido(Dictionary<string, string[]> erros) =>
        Resposta(new { message = erros.First().Value[0], errors = erros }, 422);
}
