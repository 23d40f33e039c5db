/*
 * Sends store requests through one ApiClient wrapped around the injected HttpClient. The consumer
 * side lists stores page by page, reads one store's details and follows or unfollows it, while the
 * store side reads and saves its own general data, address, contact and logo. Each method is a
 * single request built from a path and, for the list, query pairs. The methods share no state
 * besides the client, so they can be called in any order.
 */
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.IO;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// Stores as the consumer sees them (list, details, following); and the store's own data.
    /// </summary>
    public class EmpresaService : IEmpresaService
    {
        private readonly ApiClient _api;

        public EmpresaService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// Stores with followers, offer count and the following flag; nearest first when position
        /// holds latitude and longitude, only the followed ones when preferidas.
        /// </summary>
        public Task<PagedResult<EmpresaSeguindo>> CarregarPaginadoAsync(int page, bool preferidas, double[] position)
        {
            // A null position, or one with fewer than two entries, sends no coordinates. Otherwise
            // position[0] goes as lat and position[1] as lng, and any further entries are ignored.
            var temPosicao = position != null && position.Length >= 2;

            // A preferidas of false, and coordinates when there is no position, go as null values
            // instead of being left out here.
            return _api.GetAsync<PagedResult<EmpresaSeguindo>>(ApiClient.Query("empresas",
                ("page", page),
                ("preferidas", preferidas ? "1" : null),
                ("lat", temPosicao ? (object)position[0] : null),
                ("lng", temPosicao ? (object)position[1] : null)));
        }

        public Task<EmpresaDetalhes> CarregarDetalhes(int id) => _api.GetAsync<EmpresaDetalhes>($"empresas/{id}");

        /// <summary>
        /// Follow and Unfollow use the same path: POST follows and DELETE unfollows.
        /// </summary>
        public Task Follow(int storeID) => _api.SendAsync(HttpMethod.Post, $"empresas/{storeID}/follow");

        public Task Unfollow(int storeID) => _api.SendAsync(HttpMethod.Delete, $"empresas/{storeID}/follow");

        /// <summary>
        /// Returns the answer's "following" field as a bool.
        /// </summary>
        public Task<bool> Following(int storeID) => _api.ValueAsync<bool>(HttpMethod.Get, $"empresas/{storeID}/follow", "following");

        /// <summary>
        /// The caller builds the body; the PUT returns the saved Empresa.
        /// </summary>
        public Task<Empresa> SalvarDadosGerais(HttpContent dados) => _api.SendAsync<Empresa>(HttpMethod.Put, "empresa", dados);

        public Task SalvarEndereco(HttpContent dados) => _api.SendAsync(HttpMethod.Put, "empresa/endereco", dados);

        public Task SalvarContato(HttpContent dados) => _api.SendAsync(HttpMethod.Put, "empresa/contato", dados);

        /// <summary>
        /// Reads the whole file into memory through fileHelper before the request starts. It is
        /// sent in field "logo" as logo.jpg whatever its real name, and the answer's logo_url is
        /// returned.
        /// </summary>
        public Task<string> SalvarLogo(string filePath, IFileHelper fileHelper) =>
            _api.ValueAsync<string>(HttpMethod.Post, "empresa/logo", "logo_url",
                ApiClient.Files("logo", new[] { ("logo.jpg", fileHelper.ReadAllBytes(filePath)) }));

        public Task<EmpresaGeral> CarregarDadosGerais() => _api.GetAsync<EmpresaGeral>("empresa");

        public Task<EmpresaEndereco> CarregarEndereco() => _api.GetAsync<EmpresaEndereco>("empresa/endereco");

        public Task<EmpresaContato> CarregarContato() => _api.GetAsync<EmpresaContato>("empresa/contato");

        /// <summary>
        /// Returns the answer's "ativa" field.
        /// </summary>
        public Task<bool> IsActive() => _api.ValueAsync<bool>(HttpMethod.Get, "empresa/ativa", "ativa");
    }
}
