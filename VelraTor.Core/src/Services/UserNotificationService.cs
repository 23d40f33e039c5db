using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// The signed-in user's notifications and their unread count.
    /// </summary>
    public class UserNotificationService : IUserNotificationService
    {
        private readonly ApiClient _api;

        public UserNotificationService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        /// <summary>
        /// Newest first, each with its sender and, when it has one, its offer and store.
        /// </summary>
        public Task<IList<UserNotification>> Carregar() => _api.GetAsync<IList<UserNotification>>("notificacoes");

        /// <summary>
        /// Marks it read and returns how many are still unread.
        /// </summary>
        public Task<int> Ler(int id) => _api.ValueAsync<int>(HttpMethod.Post, $"notificacoes/{id}/ler", "nao_lidas");

        public Task<int> NaoLidas() => _api.ValueAsync<int>(HttpMethod.Get, "notificacoes/nao-lidas", "nao_lidas");
    }
}
