/*
 * Plain data holder for a Facebook user's profile fields and access token, with no logic or
 * validation.
 */
namespace VelraTor.Consumidor
{
    public class FbData
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public string ProfileUrl { get; set; }
        public string Token { get; set; }
    }
}
