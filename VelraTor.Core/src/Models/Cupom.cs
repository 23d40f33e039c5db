/*
 * The API's shape of a Cupom: two timestamps under snake_case keys, with its status and its Oferta
 * nested in the same object.
 */
using System;
using Newtonsoft.Json;

namespace VelraTor.Core.Models
{
    public class Cupom
    {
        public int ID { get; set; }

        public string Codigo { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("expires_at")]
        public DateTime ExpiresAt { get; set; }

        public CupomStatus Status { get; set; }

        public Oferta Oferta { get; set; }
    }
}
