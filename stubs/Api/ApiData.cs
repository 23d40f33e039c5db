// Stand-in for the REST server's database: the records stubs/Api keeps in memory, loaded from
// seed.json at start, and how they become the Core models the API answers with.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using VelraTor.Core.Models;

namespace VelraTor.Api;

public class Usuario
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Username { get; set; }
    public string PhotoUrl { get; set; }
    /// <summary>"user" (a consumer) or "store".</summary>
    public string Type { get; set; }
    public string Mobile { get; set; }
    public int? EmpresaId { get; set; }
    public string FacebookId { get; set; }
    /// <summary>Hash is SHA-256 of Salt + password, in hex; null for a Facebook-only account.</summary>
    public string Salt { get; set; }
    public string Hash { get; set; }
    public string PushToken { get; set; }
    public string Cpf { get; set; }
    public string Cep { get; set; }
    public string Numero { get; set; }

    public string NomeCompleto => $"{Name} {LastName}".Trim();

    public bool SenhaConfere(string senha) => Hash != null && Hash == ApiData.Hash(Salt, senha);

    public void DefinirSenha(string senha)
    {
        Salt = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
        Hash = ApiData.Hash(Salt, senha);
    }
}

public class OfertaRow
{
    public int Id { get; set; }
    public int EmpresaId { get; set; }
    public string Codigo { get; set; }
    public string Titulo { get; set; }
    public string Descricao { get; set; }
    public decimal PrecoNormal { get; set; }
    public decimal PrecoPromocional { get; set; }
    public int QtdeEstoque { get; set; }
    /// <summary>File names under ApiData.ImagensUrl; the first is the main image.</summary>
    public List<string> Imagens { get; set; } = new();
    public DateTime CreatedAt { get; set; }
    /// <summary>A removed offer is kept for old coupons and notifications but answers 404.</summary>
    public bool Removida { get; set; }
}

public class Curtida
{
    public int UsuarioId { get; set; }
    public int OfertaId { get; set; }
}

public class Seguimento
{
    public int UsuarioId { get; set; }
    public int EmpresaId { get; set; }
}

public class ComentarioRow
{
    public int Id { get; set; }
    public int OfertaId { get; set; }
    public int UsuarioId { get; set; }
    /// <summary>The comment this one answers, if any.</summary>
    public int? ComentarioId { get; set; }
    public string Mensagem { get; set; }
    public DateTime CreatedAt { get; set; }
}

public class CupomRow
{
    public int Id { get; set; }
    public string Codigo { get; set; }
    public int UsuarioId { get; set; }
    public int OfertaId { get; set; }
    public CupomStatus Status { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ExpiresAt { get; set; }

    public bool Ativo => Status == CupomStatus.Disponivel && ExpiresAt > DateTime.UtcNow;
}

public class NotificacaoRow
{
    public int Id { get; set; }
    public int UsuarioId { get; set; }
    public int RemetenteId { get; set; }
    /// <summary>"new_comment" or "new_offer", the two the app opens.</summary>
    public string Event { get; set; }
    public int? OfertaId { get; set; }
    public int? CupomId { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public bool Read { get; set; }
    public DateTime CreatedAt { get; set; }
}

public class ApiCliente
{
    public string Id { get; set; }
    public string Secret { get; set; }
}

public class Token
{
    public int UsuarioId { get; set; }
    public DateTime ExpiresAt { get; set; }
}

public class Arquivo
{
    public string ContentType { get; set; }
    public byte[] Bytes { get; set; }
}

public class PedidoSenha
{
    public int UsuarioId { get; set; }
    public DateTime CreatedAt { get; set; }
}

/// <summary>
/// Everything the server knows. Public so tests can check what a request changed.
/// </summary>
public class ApiData
{
    /// <summary>The seed's "now": its dates move by the time between it and the server's start.</summary>
    public DateTime Agora { get; set; }
    public string ImagensUrl { get; set; }
    public List<ApiCliente> Clientes { get; set; } = new();
    public List<Usuario> Usuarios { get; set; } = new();
    public List<Empresa> Empresas { get; set; } = new();
    public List<OfertaRow> Ofertas { get; set; } = new();
    public List<Curtida> Curtidas { get; set; } = new();
    public List<Seguimento> Seguindo { get; set; } = new();
    public List<ComentarioRow> Comentarios { get; set; } = new();
    public List<CupomRow> Cupons { get; set; } = new();
    public List<NotificacaoRow> Notificacoes { get; set; } = new();
    /// <summary>Access token -> its user and expiry.</summary>
    public Dictionary<string, Token> Tokens { get; set; } = new();
    /// <summary>Uploaded files by name, served under /api/files/.</summary>
    public Dictionary<string, Arquivo> Arquivos { get; set; } = new();
    /// <summary>What contactForm received, field by field.</summary>
    public List<Dictionary<string, string>> Contatos { get; set; } = new();
    public List<PedidoSenha> PedidosSenha { get; set; } = new();

    public static ApiData Load(string path)
    {
        var data = JsonConvert.DeserializeObject<ApiData>(File.ReadAllText(path), new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            Converters = { new StringEnumConverter() },
        });

        var desvio = DateTime.UtcNow - data.Agora.ToUniversalTime();
        data.Agora += desvio;
        data.Ofertas.ForEach(o => o.CreatedAt += desvio);
        data.Comentarios.ForEach(c => c.CreatedAt += desvio);
        data.Notificacoes.ForEach(n => n.CreatedAt += desvio);
        data.Cupons.ForEach(c => { c.CreatedAt += desvio; c.ExpiresAt += desvio; });
        return data;
    }

    public static string Hash(string salt, string senha) =>
        Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(salt + senha)));

    public static int NovoId<T>(List<T> lista, Func<T, int> id) => lista.Count == 0 ? 1 : lista.Max(id) + 1;

    public string NovoToken(int usuarioId, TimeSpan duracao)
    {
        var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(32));
        Tokens[token] = new Token { UsuarioId = usuarioId, ExpiresAt = DateTime.UtcNow + duracao };
        return token;
    }

    public string NovoCodigo()
    {
        string codigo;
        do
        {
            codigo = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8);
        }
        while (Cupons.Any(c => c.Codigo == codigo));
        return codigo;
    }

    public Usuario Usuario(int id) => Usuarios.FirstOrDefault(u => u.Id == id);

    public Usuario PorEmail(string email) =>
        Usuarios.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public Empresa Empresa(int id) => Empresas.FirstOrDefault(e => e.ID == id);

    /// <summary>Only offers still published; removed ones give null.</summary>
    public OfertaRow Oferta(int id) => Ofertas.FirstOrDefault(o => o.Id == id && !o.Removida);

    public bool Segue(int usuarioId, int empresaId) => Seguindo.Any(s => s.UsuarioId == usuarioId && s.EmpresaId == empresaId);

    public int Seguidores(int empresaId) => Seguindo.Count(s => s.EmpresaId == empresaId);

    public int TotalOfertas(int empresaId) => Ofertas.Count(o => o.EmpresaId == empresaId && !o.Removida);

    /// <summary>Coupons taken from the offer's stock: every one not given back.</summary>
    public int Vendidos(int ofertaId) => Cupons.Count(c => c.OfertaId == ofertaId && c.Status != CupomStatus.Devolvido);

    public int NaoLidas(int usuarioId) => Notificacoes.Count(n => n.UsuarioId == usuarioId && !n.Read);

    public User ParaUser(Usuario u) => u == null ? null : new User
    {
        Name = u.Name, LastName = u.LastName, Email = u.Email, Username = u.Username, PhotoUrl = u.PhotoUrl, Type = u.Type,
    };

    /// <summary>The offer as usuarioId sees it: likes, whether they liked it, stock left.</summary>
    public Oferta ParaOferta(OfertaRow o, int usuarioId, bool comEmpresa = true)
    {
        var vendidos = Vendidos(o.Id);
        var imagens = o.Imagens.Select((nome, i) => new OfertaImagem
        {
            Uuid = Path.GetFileNameWithoutExtension(nome), Posicao = i, Url = ImagensUrl + nome, ThumbUrl = ImagensUrl + "thumb/" + nome,
        }).ToArray();

        return new Oferta
        {
            ID = o.Id, Codigo = o.Codigo, Titulo = o.Titulo, Descricao = o.Descricao,
            PrecoNormal = o.PrecoNormal, PrecoPromocional = o.PrecoPromocional,
            QtdeEstoque = o.QtdeEstoque, QtdeVendida = vendidos, QtdeDisponivel = Math.Max(0, o.QtdeEstoque - vendidos),
            Curtidas = Curtidas.Count(c => c.OfertaId == o.Id),
            Curtiu = Curtidas.Any(c => c.OfertaId == o.Id && c.UsuarioId == usuarioId),
            Imagens = imagens, ImagemPrincipal = imagens.FirstOrDefault(),
            Empresa = comEmpresa ? Empresa(o.EmpresaId) : null,
            CreatedAt = o.CreatedAt, UpdatedAt = o.CreatedAt,
        };
    }

    public Comentario ParaComentario(ComentarioRow c) => new()
    {
        ID = c.Id, Usuario = ParaUser(Usuario(c.UsuarioId)), Mensagem = c.Mensagem, CreatedAt = c.CreatedAt,
    };

    /// <summary>An available coupon past its date shows as expired.</summary>
    public Cupom ParaCupom(CupomRow c) => new()
    {
        ID = c.Id, Codigo = c.Codigo, CreatedAt = c.CreatedAt, ExpiresAt = c.ExpiresAt,
        Status = c.Status == CupomStatus.Disponivel && !c.Ativo ? CupomStatus.Expirado : c.Status,
        Oferta = ParaOferta(Ofertas.First(o => o.Id == c.OfertaId), c.UsuarioId),
    };

    public UserNotification ParaNotificacao(NotificacaoRow n)
    {
        var oferta = Ofertas.FirstOrDefault(o => o.Id == n.OfertaId);

        return new UserNotification
        {
            Id = n.Id, OfertaId = n.OfertaId, Oferta = oferta == null ? null : ParaOferta(oferta, n.UsuarioId),
            CupomId = n.CupomId, Remetente = ParaUser(Usuario(n.RemetenteId)), Event = n.Event,
            Title = n.Title, Body = n.Body, Read = n.Read, CreatedAt = n.CreatedAt,
        };
    }

    public EmpresaSeguindo ParaEmpresaSeguindo(Empresa e, int usuarioId) => new()
    {
        ID = e.ID, Nome = e.Nome, LogoUrl = e.LogoUrl, Seguidores = Seguidores(e.ID), TotalOfertas = TotalOfertas(e.ID),
        IsFollowing = Segue(usuarioId, e.ID),
    };
}
