using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// An offer's comments, newest first, with their authors.
    /// </summary>
    public class ComentarioService : IComentarioService
    {
        /// <summary>
        /// The offer page shows only the latest few, so CarregarRecentes asks for short pages.
        /// </summary>
        private const int RecentesPorPagina = 5;

        private readonly ApiClient _api;

        public ComentarioService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// Item1 is the offer's total of comments, Item2 the page asked for (10 a page).
        /// </summary>
        public Task<Tuple<int, IList<Comentario>>> Carregar(int ofertaId, int page) =>
            Pagina(ApiClient.Query($"ofertas/{ofertaId}/comentarios", ("page", page)));

        public Task<Tuple<int, IList<Comentario>>> CarregarRecentes(int ofertaId, int page) =>
            Pagina(ApiClient.Query($"ofertas/{ofertaId}/comentarios", ("page", page), ("per_page", RecentesPorPagina)));

        /// <summary>
        /// Returns the stored comment; the other users who commented on the offer are notified.
        /// </summary>
        public Task<Comentario> Enviar(string mensagem, int ofertaId, int? comentarioId = null) =>
            _api.SendAsync<Comentario>(HttpMethod.Post, $"ofertas/{ofertaId}/comentarios", ApiClient.Form(
                ("mensagem", mensagem),
                ("comentario_id", comentarioId?.ToString())));

        private async Task<Tuple<int, IList<Comentario>>> Pagina(string uri)
        {
            var result = await _api.GetAsync<PagedResult<Comentario>>(uri);
            return Tuple.Create(result.Total, result.Data);
        }
    }
}
