using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.IO;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// Offers: the consumer's paged search, one offer, likes; and the store's own offers.
    /// </summary>
    public class OfertaService : IOfertaService
    {
        private readonly ApiClient _api;

        public OfertaService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// One page of offers, each with its store, images, likes and user_liked. Distance and the
        /// closest order apply only when both coordinates are known.
        /// </summary>
        public Task<PagedResult<Oferta>> CarregarPaginado(OfertaSearchParam criterios) =>
            _api.GetAsync<PagedResult<Oferta>>(ApiClient.Query("ofertas",
                ("page", criterios.Page),
                ("search", criterios.Search),
                ("order", Ordem(criterios.OrderBy)),
                ("distance", criterios.DistanceKm),
                ("lat", criterios.Latitude),
                ("lng", criterios.Longitude),
                ("store_id", criterios.StoreId)));

        /// <summary>
        /// The offer without its store; null when it is gone.
        /// </summary>
        public Task<Oferta> Carregar(int id) => _api.GetOrDefaultAsync<Oferta>($"ofertas/{id}");

        /// <summary>
        /// The offer with its store; null when it is gone.
        /// </summary>
        public Task<Oferta> CarregarComEmpresa(int id) =>
            _api.GetOrDefaultAsync<Oferta>(ApiClient.Query($"ofertas/{id}", ("include", "empresa")));

        /// <summary>
        /// Both return the offer's like count after the change.
        /// </summary>
        public Task<int> Like(int ofertaId) => _api.ValueAsync<int>(HttpMethod.Post, $"ofertas/{ofertaId}/like", "likes");

        public Task<int> Dislike(int ofertaId) => _api.ValueAsync<int>(HttpMethod.Delete, $"ofertas/{ofertaId}/like", "likes");

        public Task<Oferta> Salvar(HttpContent dados) => _api.SendAsync<Oferta>(HttpMethod.Post, "empresa/ofertas", dados);

        public Task Excluir(int ofertaId) => _api.SendAsync(HttpMethod.Delete, $"empresa/ofertas/{ofertaId}");

        /// <summary>
        /// Each image's Bytes, or else the file at its Url read through the file helper.
        /// </summary>
        public Task<OfertaImagem[]> UploadImages(int ofertaId, IList<OfertaImagem> files, IFileHelper fileHelper) =>
            _api.SendAsync<OfertaImagem[]>(HttpMethod.Post, $"empresa/ofertas/{ofertaId}/imagens",
                ApiClient.Files("imagens[]", files.Select(f => ($"{f.Uuid ?? f.Posicao.ToString()}.jpg", f.Bytes ?? fileHelper.ReadAllBytes(f.Url)))));

        public Task<IList<Oferta>> Carregar() => _api.GetAsync<IList<Oferta>>("empresa/ofertas");

        public Task<PagedResult<Oferta>> CarregarArquivoPaginado(int page) =>
            _api.GetAsync<PagedResult<Oferta>>(ApiClient.Query("empresa/ofertas/arquivo", ("page", page)));

        public Task<int> CarregarTotalOfertas() => _api.ValueAsync<int>(HttpMethod.Get, "empresa/ofertas/total", "total");

        public Task<Oferta> Duplicar(int ofertaId) => _api.SendAsync<Oferta>(HttpMethod.Post, $"empresa/ofertas/{ofertaId}/duplicar");

        private static string Ordem(OfertaSearchOrder order)
        {
            switch (order)
            {
                case OfertaSearchOrder.LowestPrice: return "lowest_price";
                case OfertaSearchOrder.HighestPrice: return "highest_price";
                default: return "closest";
            }
        }
    }
}
