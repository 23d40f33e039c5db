/*
 * One call that loads a single decimal amount asynchronously.
 */
using System.Threading.Tasks;

namespace VelraTor.Core.Services
{
    public interface IEconomiaService
    {
        Task<decimal> Carregar();
    }
}
