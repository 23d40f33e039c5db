/*
 * Extension helpers for HTTP calls: three read a response body as a string and parse it with
 * Json.NET into a JObject, a typed object or a string dictionary, and one appends a query string
 * to a URI.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelraTor.Core.Extensions
{
    public static class HttpUtils
    {
        public static async Task<JObject> ToJObjectAsync(this HttpResponseMessage response) =>
            JObject.Parse(
                await response.Content.ReadAsStringAsync());

        public static async Task<T> ToObject<T>(this HttpResponseMessage response) =>
            JsonConvert.DeserializeObject<T>(
                await response.Content.ReadAsStringAsync());

        public static async Task<Dictionary<string, string>> ToDictionaryAsync(this HttpResponseMessage response) =>
            JsonConvert.DeserializeObject<Dictionary<string, string>>(
                await response.Content.ReadAsStringAsync());

        /// <summary>
        /// Each pair is written as key=value in the dictionary's enumeration order, the first after
        /// "?" and the rest after "&amp;": "/ofertas" with page=2 and q=x gives
        /// "/ofertas?page=2&amp;q=x". An empty dictionary returns the URI unchanged.
        /// </summary>
        public static string AttachParameters(this string uri, Dictionary<string, string> parameters)
        {
            var sb = new StringBuilder();

            var firstCharConcat = "?";

            foreach (var param in parameters)
            {
                sb.Append($"{firstCharConcat}{param.Key}={param.Value}");
                firstCharConcat = "&";
            }

            return $"{uri}{sb}";
        }
    }
}
