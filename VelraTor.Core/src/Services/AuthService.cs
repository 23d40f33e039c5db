using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.Extensions;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// Tokens from the API: the password grant with the app's client id and secret, or a Facebook
    /// sign-in.
    /// </summary>
    public class AuthService : IAuthService
    {
        private readonly ApiClient _api;
        private readonly string _clientId;
        private readonly string _clientSecret;

        public AuthService(HttpClient client, string clientId, string clientSecret)
        {
            _api = new ApiClient(client);
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        /// <summary>
        /// A 401 throws APIInvalidCredentialsException ("invalid_credentials" for a wrong e-mail or
        /// password). Any other failure does not throw: the token comes back with Error set to the
        /// server's error code, and no AccessToken.
        /// </summary>
        public async Task<AuthToken> GetToken(string email, string password)
        {
            var response = await _api.SendRawAsync(HttpMethod.Post, "oauth/token", ApiClient.Form(
                ("grant_type", "password"),
                ("client_id", _clientId),
                ("client_secret", _clientSecret),
                ("username", email),
                ("password", password)));

            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Unauthorized)
            {
                var body = await ApiClient.ReadBodyAsync(response);
                return new AuthToken { Error = (string)body["error"] ?? $"http_{(int)response.StatusCode}" };
            }

            await ApiClient.ThrowIfFailedAsync(response);
            return await response.ToObject<AuthToken>();
        }

        /// <summary>
        /// The account with this Facebook id or e-mail signs in; a new one is created as a consumer.
        /// </summary>
        public Task<AuthToken> AuthenticateWithFacebook(string id, string email, string firstName, string lastName) =>
            _api.SendAsync<AuthToken>(HttpMethod.Post, "auth/facebook", ApiClient.Form(
                ("client_id", _clientId),
                ("client_secret", _clientSecret),
                ("facebook_id", id),
                ("email", email),
                ("first_name", firstName),
                ("last_name", lastName)));
    }
}
