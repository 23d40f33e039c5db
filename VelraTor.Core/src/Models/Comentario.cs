/*
 * A comment as the API sends it, with its author nested under "user" and its time under
 * "created_at".
 */
using System;
using Newtonsoft.Json;

namespace VelraTor.Core.Models
{
    public class Comentario
    {
        public int ID { get; set; }

        [JsonProperty("user")]
        public User Usuario { get; set; }

        public string Mensagem { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
}
