using System;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// Coupons: the consumer's own, getting one for an offer; and the store's redeeming.
    /// </summary>
    public class CupomService : ICupomService
    {
        private readonly ApiClient _api;

        public CupomService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// "ativos" gives the active coupons; any other scope the used ones.
        /// </summary>
        public Task<PagedResult<Cupom>> CarregarPorUsuario(int page, string scope) =>
            _api.GetAsync<PagedResult<Cupom>>(ApiClient.Query("cupons", ("page", page), ("scope", scope)));

        public Task<TotalCupomResult> TotalPorUsuario() => _api.GetAsync<TotalCupomResult>("cupons/total");

        /// <summary>
        /// The active coupon the user holds for the offer, or null when there is none.
        /// </summary>
        public Task<Cupom> Carregar(int ofertaId) => _api.GetOrDefaultAsync<Cupom>($"ofertas/{ofertaId}/cupom");

        /// <summary>
        /// A new coupon with its code, dates, status and offer. A sold-out offer or a coupon already
        /// held is a 422 whose message says so.
        /// </summary>
        public Task<Cupom> Gerar(int ofertaId) => _api.SendAsync<Cupom>(HttpMethod.Post, $"ofertas/{ofertaId}/cupom");

        public Task<PagedResult<Cupom>> CarregarPorEmpresa(string scope, int page) =>
            _api.GetAsync<PagedResult<Cupom>>(ApiClient.Query("empresa/cupons", ("scope", scope), ("page", page)));

        public Task<Cupom> Carregar(string codigo) => _api.GetAsync<Cupom>($"empresa/cupons/{Uri.EscapeDataString(codigo)}");

        public Task Baixar(string codigo) => _api.SendAsync(HttpMethod.Post, $"empresa/cupons/{Uri.EscapeDataString(codigo)}/baixar");

        public Task Devolver(string codigo) => _api.SendAsync(HttpMethod.Post, $"empresa/cupons/{Uri.EscapeDataString(codigo)}/devolver");
    }
}
