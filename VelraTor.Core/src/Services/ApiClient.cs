using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelraTor.Core.Extensions;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// What every service does over HTTP. Requests use relative URIs, so the client's BaseAddress
    /// (the API URL ending in "/api/") is kept, and failed answers are mapped here, in one place.
    /// </summary>
    internal sealed class ApiClient
    {
        private readonly HttpClient _client;

        public ApiClient(HttpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        /// <summary>
        /// Sends without looking at the status; the caller maps it.
        /// </summary>
        public Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string uri, HttpContent content = null) =>
            _client.SendAsync(new HttpRequestMessage(method, uri) { Content = content });

        public async Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, HttpContent content = null)
        {
            var response = await SendRawAsync(method, uri, content).ConfigureAwait(false);
            await ThrowIfFailedAsync(response).ConfigureAwait(false);
            return response;
        }

        public async Task<T> SendAsync<T>(HttpMethod method, string uri, HttpContent content = null) =>
            await (await SendAsync(method, uri, content).ConfigureAwait(false)).ToObject<T>().ConfigureAwait(false);

        public Task<T> GetAsync<T>(string uri) => SendAsync<T>(HttpMethod.Get, uri);

        /// <summary>
        /// A 404 gives default(T), for the loaders whose callers expect null when the thing is gone.
        /// </summary>
        public async Task<T> GetOrDefaultAsync<T>(string uri)
        {
            var response = await SendRawAsync(HttpMethod.Get, uri).ConfigureAwait(false);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return default(T);
            }

            await ThrowIfFailedAsync(response).ConfigureAwait(false);
            return await response.ToObject<T>().ConfigureAwait(false);
        }

        /// <summary>
        /// One value of the JSON object answered, such as "likes" of {"likes":3}.
        /// </summary>
        public async Task<T> ValueAsync<T>(HttpMethod method, string uri, string key, HttpContent content = null)
        {
            var body = await (await SendAsync(method, uri, content).ConfigureAwait(false)).ToJObjectAsync().ConfigureAwait(false);
            return body[key].ToObject<T>();
        }

        /// <summary>
        /// 401 -> APIInvalidCredentialsException (Error is the body's "error"), 404 ->
        /// APINotFoundException, 422 -> APIValidationException (the body's "message" and "errors"),
        /// any other failure -> the HttpRequestException of EnsureSuccessStatusCode.
        /// </summary>
        public static async Task ThrowIfFailedAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var body = await ReadBodyAsync(response).ConfigureAwait(false);
            var message = (string)body["message"];

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new APIInvalidCredentialsException((string)body["error"], message);
            }

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new APINotFoundException(message ?? response.ReasonPhrase);
            }

            if (response.StatusCode == HttpStatusCodeAdditions.UnprocessableEntity)
            {
                var errors = body["errors"] is JObject fields
                    ? fields.ToObject<Dictionary<string, string[]>>()
                    : null;

                throw new APIValidationException(message ?? response.ReasonPhrase, errors);
            }

            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The failed answer's JSON object, or an empty one when the body is empty or not an object.
        /// </summary>
        public static async Task<JObject> ReadBodyAsync(HttpResponseMessage response)
        {
            try
            {
                return await response.ToJObjectAsync().ConfigureAwait(false);
            }
            catch (JsonException)
            {
                return new JObject();
            }
        }

        /// <summary>
        /// Escapes each value and attaches the non-empty ones: Query("ofertas", ("page", 2),
        /// ("search", "café")) gives "ofertas?page=2&amp;search=caf%C3%A9". Numbers use the invariant
        /// culture, so -25.4 never goes out as "-25,4".
        /// </summary>
        public static string Query(string uri, params (string Key, object Value)[] values) =>
            uri.AttachParameters(values
                .Select(v => (v.Key, Value: Convert.ToString(v.Value, CultureInfo.InvariantCulture)))
                .Where(v => !string.IsNullOrEmpty(v.Value))
                .ToDictionary(v => v.Key, v => Uri.EscapeDataString(v.Value)));

        /// <summary>
        /// A form of the pairs whose value is not null; a null leaves the field out.
        /// </summary>
        public static HttpContent Form(params (string Key, string Value)[] values) =>
            new FormUrlEncodedContent(values
                .Where(v => v.Value != null)
                .Select(v => new KeyValuePair<string, string>(v.Key, v.Value)));

        /// <summary>
        /// A multipart form holding the files under one field name.
        /// </summary>
        public static HttpContent Files(string field, IEnumerable<(string FileName, byte[] Bytes)> files)
        {
            var content = new MultipartFormDataContent();

            foreach (var file in files)
            {
                var part = new ByteArrayContent(file.Bytes);
                part.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                content.Add(part, field, file.FileName);
            }

            return content;
        }
    }
}
