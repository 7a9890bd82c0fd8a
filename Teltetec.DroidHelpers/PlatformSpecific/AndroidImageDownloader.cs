// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidImageDownloader.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Media;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IImageDownloader"/> for http(s) and file addresses; null when the image cannot be fetched.
    /// </summary>
    public class AndroidImageDownloader : IImageDownloader
    {
        /// <summary>
        /// One client is shared by every instance and made on first download, so
        /// AndroidHttpClientFactory.Timeout is read once then and later changes do not reach it.
        /// </summary>
        private static readonly Lazy<HttpClient> _client = new Lazy<HttpClient>(() => new AndroidHttpClientFactory().CreateClient());

        /// <inheritdoc/>
        public async Task<byte[]> DownloadAsync(Uri uri)
        {
            // A null address gives null without a log entry.
            if (uri == null)
            {
                return null;
            }

            try
            {
                if (uri.IsFile)
                {
                    return await File.ReadAllBytesAsync(uri.LocalPath).ConfigureAwait(false);
                }

                using (var response = await _client.Value.GetAsync(uri).ConfigureAwait(false))
                {
                    // A failing status such as 404 is logged with its number and turned into null
                    // instead of an exception.
                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.Warning($"AndroidImageDownloader: {uri} answered {(int)response.StatusCode}");
                        return null;
                    }

                    return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is TaskCanceledException || e is UnauthorizedAccessException)
            {
                // Only these exception kinds become null; an HttpClient timeout arrives as a
                // TaskCanceledException and lands here, while other exceptions reach the caller.
                Logger.Warning($"AndroidImageDownloader: {uri} failed: {e.Message}");
                return null;
            }
        }
    }
}
