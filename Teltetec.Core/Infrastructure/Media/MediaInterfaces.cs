// Replaces the maker's missing Teltetec.Core.Infrastructure.Media.IPhotoProvider and IImageDownloader
// (implemented by the platform layer).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Teltetec.Core.Infrastructure.Media
{
    /// <summary>
    /// Lets the user pick a photo.
    /// </summary>
    public interface IPhotoProvider
    {
        /// <summary>The chosen photo's bytes, or null when the user cancelled.</summary>
        Task<Stream> PickPhotoAsync();
    }

    /// <summary>
    /// Downloads images.
    /// </summary>
    public interface IImageDownloader
    {
        /// <summary>The image's bytes, or null when it could not be downloaded.</summary>
        Task<byte[]> DownloadAsync(Uri uri);
    }
}
