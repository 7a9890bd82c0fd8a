// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.IProfileImageUpdater / ProfileImageUpdater.
using System.IO;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Media;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// Changes the user's profile photo.
    /// </summary>
    public interface IProfileImageUpdater
    {
        /// <summary>
        /// Lets the user pick a photo and uploads it; the new image URI, or null when the user
        /// cancelled or the upload failed.
        /// </summary>
        Task<string> GetNewProfileImage();
    }

    /// <summary>
    /// Picks a photo through <see cref="IPhotoProvider"/> and uploads it with PUT v1/user/image.
    /// </summary>
    public class ProfileImageUpdater : IProfileImageUpdater
    {
        private readonly IApi _api;
        private readonly IPhotoProvider _photoProvider;

        /// <summary>Makes the updater over the API and the platform's photo picker.</summary>
        public ProfileImageUpdater(IApi api, IPhotoProvider photoProvider)
        {
            _api = api;
            _photoProvider = photoProvider;
        }

        /// <inheritdoc />
        public async Task<string> GetNewProfileImage()
        {
            byte[] image;
            using (var photo = await _photoProvider.PickPhotoAsync())
            {
                if (photo == null)
                    return null;
                using (var buffer = new MemoryStream())
                {
                    await photo.CopyToAsync(buffer);
                    image = buffer.ToArray();
                }
            }

            if (image.Length == 0)
                return null;

            var imageUri = await _api.MakeRequest<UploadProfileImageApiRequest, string>(req => req.Image = image);
            if (string.IsNullOrEmpty(imageUri))
                Logger.Warning("Profile image upload failed");
            return imageUri;
        }
    }
}
