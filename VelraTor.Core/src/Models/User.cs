/*
 * User profile as deserialized from JSON, with last_name mapped explicitly. Type is a free string,
 * and the two constants supply the values "store" and "user".
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace VelraTor.Core.Models
{
    public class User
    {
        public const string StoreType = "store";
        public const string UserType = "user";

        public string Name { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        public string Email { get; set; }

        public string Username { get; set; }

        public string PhotoUrl { get; set; }

        public string Type { get; set; }
    }
}
