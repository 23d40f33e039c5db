/*
 * A follower's username, display name and photo address, all plain strings.
 */
namespace VelraTor.Core.Models
{
    public class Seguidor
    {
        public string Username { get; set; }

        public string Name { get; set; }

        public string PhotoUrl { get; set; }
    }
}
