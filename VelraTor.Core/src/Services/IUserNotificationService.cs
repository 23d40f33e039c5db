/*
 * Loads a user's notifications, marks one read by id, and counts the unread ones, each
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IUserNotificationService
    {
        Task<IList<UserNotification>> Carregar();

        Task<int> Ler(int id);

        Task<int> NaoLidas();
    }
}
