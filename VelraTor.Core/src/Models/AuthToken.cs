using Newtonsoft.Json;

namespace VelraTor.Core.Models
{
    /// <summary>
    /// Error holds the server's error code when the token request failed.
    /// </summary>
    public class AuthToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        public string Error { get; set; }
    }
}
