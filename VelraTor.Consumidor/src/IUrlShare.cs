using System.Threading.Tasks;

namespace VelraTor.Consumidor
{
    /// <summary>
    /// The iOS platform's URL share sheet, taken from DependencyService by ShareHelper.
    /// </summary>
    public interface IUrlShare
    {
        Task<bool> Share(string url);
    }
}
