/*
 * Synchronously maps a state description string to its abbreviation.
 */
namespace VelraTor.Core.Services
{
    public interface IUFService
    {
        string ObterSiglaEstado(string desc);
    }
}
