using System.Net.Http;
using System.Threading.Tasks;

namespace VelraTor.Core.Services
{
    public class EconomiaService : IEconomiaService
    {
        private readonly ApiClient _api;

        public EconomiaService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// What the user saved on used coupons: the normal minus the promotional price of each.
        /// </summary>
        public Task<decimal> Carregar() => _api.ValueAsync<decimal>(HttpMethod.Get, "economia", "economia");
    }
}
