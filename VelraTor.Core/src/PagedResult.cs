/*
 * Deserialized with explicit JSON names because the server's snake_case keys differ from the
 * property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelraTor.Core
{
    /// <summary>
    /// One page of a server list: {"current_page":1,"last_page":3,"total":25,"data":[...]}.
    /// </summary>
    public class PagedResult<T>
    {
        [JsonProperty("current_page")]
        public int CurrentPage { get; set; }

        [JsonProperty("last_page")]
        public int LastPage { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }

        /// <summary>
        /// Starts empty, so a body with no "data" key gives zero items rather than null.
        /// </summary>
        [JsonProperty("data")]
        public IList<T> Data { get; set; } = new List<T>();
    }
}
