/*
 * Looks up a CEP string and returns its CEP model asynchronously.
 */
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface ICEPService
    {
        Task<CEP> Buscar(string cep);
    }
}
