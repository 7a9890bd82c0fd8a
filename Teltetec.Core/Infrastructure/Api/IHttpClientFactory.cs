// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.IHttpClientFactory (implemented by the platform layer).
using System.Net.Http;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Gives the HTTP client the API sends through; the platform supplies its own network stack.
    /// </summary>
    public interface IHttpClientFactory
    {
        /// <summary>Makes a client. The API keeps and reuses the first one it gets.</summary>
        HttpClient CreateClient();
    }
}
