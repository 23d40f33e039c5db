/*
 * Notification record read with Json.NET. Snake_case fields are mapped through JsonProperty, and
 * the others bind by name, which Json.NET matches case-insensitively by default.
 */
using System;
using Newtonsoft.Json;

namespace VelraTor.Core.Models
{
    public class Notificacao
    {
        /// <summary>
        /// The JSON "user" object fills Usuario.
        /// </summary>
        [JsonProperty("user")]
        public User Usuario { get; set; }

        public string Target { get; set; }

        [JsonProperty("target_id")]
        public string TargetId { get; set; }

        public string Event { get; set; }

        [JsonProperty("event_desc")]
        public string EventDesc { get; set; }

        public string Entity { get; set; }

        [JsonProperty("entity_id")]
        public string EntityId { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        public string Extra { get; set; }
    }
}
