// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidHttpClientFactory.
using System;
using System.Net;
using System.Net.Http;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IHttpClientFactory"/> over the platform's HTTP stack, with compressed responses accepted.
    /// </summary>
    public class AndroidHttpClientFactory : IHttpClientFactory
    {
        /// <summary>How long a request may take.</summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <inheritdoc/>
        public HttpClient CreateClient()
        {
            var handler = new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };
            return new HttpClient(handler) { Timeout = Timeout };
        }
    }
}
