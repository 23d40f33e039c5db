/*
 * Notification for a user. The offer and coupon ids are nullable so either can be absent, a nested
 * Oferta and sending User can come with it, and Read is a plain flag.
 */
using System;
using Newtonsoft.Json;

namespace VelraTor.Core.Models
{
    public class UserNotification
    {
        public int Id { get; set; }

        [JsonProperty("oferta_id")]
        public int? OfertaId { get; set; }

        public Oferta Oferta { get; set; }

        [JsonProperty("cupom_id")]
        public int? CupomId { get; set; }

        public User Remetente { get; set; }

        public string Event { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public string Data { get; set; }

        public bool Read { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
}
