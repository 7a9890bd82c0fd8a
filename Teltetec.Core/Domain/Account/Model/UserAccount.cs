// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.IUserAccount / UserAccount.
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// The signed-in state of the app's user.
    /// </summary>
    public interface IUserAccount
    {
        /// <summary>Raised with true after sign-in and false after sign-out or reset.</summary>
        event EventHandler<bool> UserStateChanged;

        /// <summary>
        /// With false, loads the stored credentials; with true, drops them (no server call, no
        /// sign-out event). Returns whether a user is signed in.
        /// </summary>
        Task<bool> InitialiseAsync(bool reset);

        /// <summary>True when usable credentials are stored.</summary>
        Task<bool> IsSignedIn();

        /// <summary>Stores the credentials of a user who has just signed in or registered.</summary>
        Task SignIn(UserCredentials credentials);

        /// <summary>Signs the user out here and on the server.</summary>
        Task SignOutAsync();

        /// <summary>The user's details, cached unless <paramref name="force"/>; null when unavailable.</summary>
        Task<UserInfo> GetUserDetails(bool force);
    }

    /// <summary>
    /// Keeps the user's credentials through <see cref="IUserCredentialsRepository"/> and tells the
    /// app about sign-in and sign-out through the EventBus and <see cref="UserStateChanged"/>.
    /// </summary>
    public class UserAccount : IUserAccount
    {
        private readonly IApi _api;
        private readonly IUserCredentialsRepository _credentialsRepository;
        private UserCredentials _credentials;
        private bool _loaded;
        private UserInfo _userInfo;

        /// <summary>Makes the account over the API and the credentials store.</summary>
        public UserAccount(IApi api, IUserCredentialsRepository credentialsRepository)
        {
            _api = api;
            _credentialsRepository = credentialsRepository;
        }

        /// <inheritdoc />
        public event EventHandler<bool> UserStateChanged;

        /// <inheritdoc />
        public async Task<bool> InitialiseAsync(bool reset)
        {
            if (!reset)
            {
                _credentials = await _credentialsRepository.GetCredentialsAsync();
                _loaded = true;
                Logger.Debug($"Account initialised; signed in: {IsUsable(_credentials)}");
                return IsUsable(_credentials);
            }

            var wasSignedIn = IsUsable(_credentials);
            await _credentialsRepository.ClearAsync();
            _credentials = null;
            _userInfo = null;
            _loaded = true;
            Logger.Debug("Account reset; stored credentials dropped");
            if (wasSignedIn)
                UserStateChanged?.Invoke(this, false);
            return false;
        }

        /// <inheritdoc />
        public async Task<bool> IsSignedIn()
        {
            return _loaded ? IsUsable(_credentials) : await InitialiseAsync(false);
        }

        /// <inheritdoc />
        public async Task SignIn(UserCredentials credentials)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));

            await _credentialsRepository.SaveCredentialsAsync(credentials);
            _credentials = credentials;
            _loaded = true;
            _userInfo = null;
            Logger.Debug($"User {credentials.Id} signed in");
            Infrastructure.EventBus.EventBus.Raise(new UserSignedInEvent(credentials.Id));
            UserStateChanged?.Invoke(this, true);
        }

        /// <inheritdoc />
        public async Task SignOutAsync()
        {
            try
            {
                // Revoking is a courtesy: the local sign-out goes ahead whatever the server says.
                await _api.MakeRequest<SignOutApiRequest, bool>();
            }
            catch (Exception ex)
            {
                Logger.Warning($"Server sign-out failed: {ex.Message}");
            }

            await _credentialsRepository.ClearAsync();
            _credentials = null;
            _loaded = true;
            _userInfo = null;
            Logger.Debug("User signed out");
            Infrastructure.EventBus.EventBus.Raise(new UserSignedOutEvent());
            UserStateChanged?.Invoke(this, false);
        }

        /// <inheritdoc />
        public async Task<UserInfo> GetUserDetails(bool force)
        {
            var cached = _userInfo;
            if (cached != null && !force)
                return cached;

            try
            {
                var fresh = await _api.MakeRequest<GetUserDetailsApiRequest, UserInfo>();
                if (fresh != null)
                    _userInfo = fresh;
                return fresh ?? cached;
            }
            catch (AuthenticationFailureException ex)
            {
                Logger.Warning($"User details need a signed-in user: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// A refresh token can always get a new access token; without one the access token must
        /// still be valid.
        /// </summary>
        private static bool IsUsable(UserCredentials credentials)
        {
            return credentials != null && (!string.IsNullOrEmpty(credentials.RefreshToken)
                || (!string.IsNullOrEmpty(credentials.AccessToken) && !credentials.IsExpired));
        }
    }
}
