/*
 * Reads a store's followers one page at a time through an ApiClient over the injected HttpClient.
 * CarregarSeguidores makes that same request and repacks its page as a pair of total and list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// A store's followers, 10 a page.
    /// </summary>
    public class SeguidorService : ISeguidorService
    {
        private readonly ApiClient _api;

        public SeguidorService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// The page defaults to 1.
        /// </summary>
        public Task<PagedResult<Seguidor>> CarregarPaginado(int empresaId, int page = 1) =>
            _api.GetAsync<PagedResult<Seguidor>>(ApiClient.Query($"empresas/{empresaId}/seguidores", ("page", page)));

        /// <summary>
        /// The same page as CarregarPaginado, as (total, followers).
        /// </summary>
        public async Task<Tuple<int, IList<Seguidor>>> CarregarSeguidores(int empresaId, int page)
        {
            var result = await CarregarPaginado(empresaId, page);
            // Only Total and Data are kept; the page numbers in the result are dropped.
            return Tuple.Create(result.Total, result.Data);
        }
    }
}
