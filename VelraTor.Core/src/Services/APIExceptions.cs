using System;
using System.Collections.Generic;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// 422: Message is the server's message, Errors the messages of each invalid field.
    /// </summary>
    public class APIValidationException : Exception
    {
        public APIValidationException(string message, IDictionary<string, string[]> errors) : base(message)
        {
            Errors = errors ?? new Dictionary<string, string[]>();
        }

        public IDictionary<string, string[]> Errors { get; }
    }

    /// <summary>
    /// 401: Error is the server's error code, such as "invalid_credentials".
    /// </summary>
    public class APIInvalidCredentialsException : Exception
    {
        public APIInvalidCredentialsException(string error, string message) : base(message ?? error)
        {
            Error = error;
        }

        public string Error { get; }
    }

    /// <summary>
    /// 404: the thing asked for does not exist.
    /// </summary>
    public class APINotFoundException : Exception
    {
        public APINotFoundException(string message) : base(message)
        {
        }
    }
}
