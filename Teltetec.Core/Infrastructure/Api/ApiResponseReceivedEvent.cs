// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.ApiResponseReceivedEvent.
using System;
using System.Net;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Raised by <see cref="Api"/> for every response received.
    /// </summary>
    public class ApiResponseReceivedEvent : DomainEvent
    {
        /// <summary>Creates the event.</summary>
        public ApiResponseReceivedEvent(string method, string url, HttpStatusCode statusCode, TimeSpan duration)
        {
            Method = method;
            Url = url;
            StatusCode = statusCode;
            Duration = duration;
        }

        /// <summary>HTTP verb.</summary>
        public string Method { get; }

        /// <summary>Full address requested.</summary>
        public string Url { get; }

        /// <summary>Status received.</summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>Time from sending to having the whole body.</summary>
        public TimeSpan Duration { get; }

        /// <inheritdoc />
        public override string CreateLogMessage() => $"API {Method} {Url} -> {(int)StatusCode} in {(long)Duration.TotalMilliseconds} ms";
    }
}
