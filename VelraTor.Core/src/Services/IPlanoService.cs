/*
 * Loads the available plans as an array of Plano.
 */
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IPlanoService
    {
        Task<Plano[]> CarregarPlanos();
    }
}
