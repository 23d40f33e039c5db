/*
 * Loads a list of items as plain strings.
 */
using System.Threading.Tasks;

namespace VelraTor.Core.Services
{
    public interface ISegmentoService
    {
        Task<string[]> GetItems();
    }
}
