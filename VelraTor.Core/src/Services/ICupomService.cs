/*
 * Coupon calls by company, user, code or offer. The two paged loads take page and scope in
 * opposite orders, but their types differ, so a swap fails to compile.
 */
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface ICupomService
    {
        Task<PagedResult<Cupom>> CarregarPorEmpresa(string scope, int page);

        Task<PagedResult<Cupom>> CarregarPorUsuario(int page, string scope);

        Task<TotalCupomResult> TotalPorUsuario();

        Task<Cupom> Carregar(string codigo);

        Task<Cupom> Carregar(int ofertaId);

        Task Baixar(string codigo);

        Task Devolver(string codigo);

        Task<Cupom> Gerar(int ofertaId);
    }
}
