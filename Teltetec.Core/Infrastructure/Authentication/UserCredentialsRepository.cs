// Replaces the maker's missing Teltetec.Core.Infrastructure.Authentication.IUserCredentialsRepository and UserCredentialsRepository.
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Caching;

namespace Teltetec.Core.Infrastructure.Authentication
{
    /// <summary>
    /// Keeps the signed-in user's credentials.
    /// </summary>
    public interface IUserCredentialsRepository
    {
        /// <summary>The stored credentials, or null when nobody is signed in.</summary>
        Task<UserCredentials> GetCredentialsAsync();

        /// <summary>Stores the credentials, replacing any before them.</summary>
        Task SaveCredentialsAsync(UserCredentials credentials);

        /// <summary>Removes the stored credentials.</summary>
        Task ClearAsync();
    }

    /// <summary>
    /// Keeps the credentials in the secure cache (wiped on sign-out with the rest of it).
    /// </summary>
    public class UserCredentialsRepository : IUserCredentialsRepository
    {
        private const string Key = "userCredentials";
        private readonly ICacheManager _cacheManager;

        /// <summary>Creates the repository.</summary>
        public UserCredentialsRepository(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        /// <inheritdoc />
        public async Task<UserCredentials> GetCredentialsAsync()
        {
            try
            {
                return await _cacheManager.SecureCache.GetObject<UserCredentials>(Key);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <inheritdoc />
        public async Task SaveCredentialsAsync(UserCredentials credentials)
        {
            await _cacheManager.SecureCache.InsertObject(Key, credentials);
        }

        /// <inheritdoc />
        public async Task ClearAsync()
        {
            await _cacheManager.SecureCache.InvalidateObject<UserCredentials>(Key);
        }
    }
}
