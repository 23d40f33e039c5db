/*
 * Gives HTTP status 422 a named static instance whose implicit conversion casts its integer to
 * HttpStatusCode, so it can be passed anywhere that enum is expected.
 */
using System.Net;

namespace VelraTor.Core.Extensions
{
    class HttpStatusCodeAdditions
    {
        public const int UnprocessableEntityCode = 422;

        public static HttpStatusCodeAdditions UnprocessableEntity = new HttpStatusCodeAdditions(UnprocessableEntityCode);

        HttpStatusCodeAdditions(int code)
        {
            Code = code;
        }

        public int Code { get; private set; }

        public static implicit operator HttpStatusCode(HttpStatusCodeAdditions addition)
        {
            return (HttpStatusCode)addition.Code;
        }

    }
}
