/*
 * Obtains an AuthToken either from email and password or from Facebook account details.
 */
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IAuthService
    {
        Task<AuthToken> GetToken(string email, string password);

        Task<AuthToken> AuthenticateWithFacebook(string id, string email, string firstName, string lastName);
    }
}
