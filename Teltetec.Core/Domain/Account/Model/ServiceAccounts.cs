// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.IServiceAccounts / ServiceAccounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// The user's music-service accounts: which services can be linked, linking and unlinking, and
    /// whether a service's content can be played on a speaker.
    /// </summary>
    public interface IServiceAccounts
    {
        /// <summary>Raised with the fresh account list after a service has been linked.</summary>
        event EventHandler<List<ServiceAccount>> SignedInAccountsUpdated;

        /// <summary>Raised when linking a service failed.</summary>
        event EventHandler<AuthenticationFailureEventArgs> AuthenticationFailure;

        /// <summary>Raised when the user closed the service's sign-in screen.</summary>
        event EventHandler AuthenticationCancelled;

        /// <summary>The accounts fetched from the cloud now; an empty list when unavailable.</summary>
        Task<List<ServiceAccount>> GetServiceAccounts();

        /// <summary>The accounts, from memory when already fetched.</summary>
        Task<List<ServiceAccount>> GetServices();

        /// <summary>Unlinks a service; true on success, otherwise <paramref name="onError"/> is called.</summary>
        Task<bool> RemoveService(string serviceId, Action<ApiErrorInfo> onError);

        /// <summary>Forgets the accounts (on sign-out).</summary>
        void Clear();

        /// <summary>Whether dynamic content (mixes) can be played, and through which account.</summary>
        (AccountPlaybackState state, ServiceAccount service) CanPlayDynamicContent(List<string> deviceCapabilities);

        /// <summary>Whether content of a service can be played on a speaker with these protocols.</summary>
        (AccountPlaybackState state, ServiceAccount service) CanPlayServiceContent(string serviceId, List<string> deviceCapabilities);
    }

    /// <summary>
    /// Keeps the account list from GET v1/user/services in memory. Linking asks the cloud for the
    /// service's sign-in page, shows it through <see cref="IServiceAuthenticator"/> and reads the
    /// outcome from the final redirect (<c>?result=success</c> or <c>?error=code</c>).
    /// </summary>
    public class ServiceAccounts : IServiceAccounts
    {
        private readonly IApi _api;
        private readonly IServiceAuthenticator _authenticator;
        private List<ServiceAccount> _accounts;

        /// <summary>Makes the service over the API and the platform's sign-in screen.</summary>
        public ServiceAccounts(IApi api, IServiceAuthenticator authenticator)
        {
            _api = api;
            _authenticator = authenticator;
        }

        /// <inheritdoc />
        public event EventHandler<List<ServiceAccount>> SignedInAccountsUpdated;

        /// <inheritdoc />
        public event EventHandler<AuthenticationFailureEventArgs> AuthenticationFailure;

        /// <inheritdoc />
        public event EventHandler AuthenticationCancelled;

        /// <inheritdoc />
        public async Task<List<ServiceAccount>> GetServiceAccounts()
        {
            List<ServiceAccount> accounts = null;
            try
            {
                accounts = await _api.MakeRequest<GetServiceAccountsApiRequest, List<ServiceAccount>>();
            }
            catch (AuthenticationFailureException ex)
            {
                Logger.Warning($"Service accounts need a signed-in user: {ex.Message}");
            }

            if (accounts == null)
                return _accounts?.ToList() ?? new List<ServiceAccount>();

            foreach (var account in accounts)
            {
                var serviceId = account.ServiceId;
                account.SignInAction = () => SignInAsync(serviceId).AndLogExceptions();
            }
            _accounts = accounts;
            return accounts.ToList();
        }

        /// <inheritdoc />
        public async Task<List<ServiceAccount>> GetServices()
        {
            var accounts = _accounts;
            return accounts != null ? accounts.ToList() : await GetServiceAccounts();
        }

        /// <inheritdoc />
        public async Task<bool> RemoveService(string serviceId, Action<ApiErrorInfo> onError)
        {
            var removed = await _api.MakeRequest<RemoveServiceApiRequest, bool, ApiErrorInfo>(req => req.ServiceId = serviceId, onError);
            if (removed)
            {
                Logger.Debug($"Service {serviceId} unlinked");
                await GetServiceAccounts();
            }
            return removed;
        }

        /// <inheritdoc />
        public void Clear()
        {
            _accounts = null;
        }

        /// <summary>
        /// Ok through the first signed-in (or account-free), enabled, dynamic-capable service the
        /// speaker can stream; LacksDynamicPlaybackCapability when no service can play dynamic
        /// content; otherwise the most actionable reason, with the account concerned.
        /// </summary>
        public (AccountPlaybackState state, ServiceAccount service) CanPlayDynamicContent(List<string> deviceCapabilities)
        {
            var accounts = KnownAccounts();
            var results = accounts.Where(a => a.CanPlayDynamic).Select(a => (state: StateOf(a, deviceCapabilities), service: a)).ToList();
            var best = results.FirstOrDefault(r => r.state == AccountPlaybackState.Ok);
            if (best.service != null)
                return best;

            if (results.Count == 0)
                return (AccountPlaybackState.LacksDynamicPlaybackCapability, accounts.FirstOrDefault(a => StateOf(a, deviceCapabilities) == AccountPlaybackState.Ok));

            // Sign-in is the easiest fix for the user, then a disabled account, then the speaker.
            foreach (var state in new[] { AccountPlaybackState.RequiresSignIn, AccountPlaybackState.Disabled })
            {
                var match = results.FirstOrDefault(r => r.state == state);
                if (match.service != null)
                    return match;
            }
            return results[0];
        }

        /// <inheritdoc />
        public (AccountPlaybackState state, ServiceAccount service) CanPlayServiceContent(string serviceId, List<string> deviceCapabilities)
        {
            var account = KnownAccounts().FirstOrDefault(a => a.ServiceId == serviceId);
            return account == null ? (AccountPlaybackState.LacksCapability, null) : (StateOf(account, deviceCapabilities), account);
        }

        /// <summary>
        /// The accounts in memory. The checks are synchronous, so when none have been fetched yet a
        /// fetch is started for the next check and this one answers from an empty list.
        /// </summary>
        private List<ServiceAccount> KnownAccounts()
        {
            var accounts = _accounts;
            if (accounts == null)
            {
                Logger.Warning("Service accounts checked before they were fetched; fetching now");
                GetServiceAccounts().AndLogExceptions();
            }
            return accounts ?? new List<ServiceAccount>();
        }

        private static AccountPlaybackState StateOf(ServiceAccount account, List<string> deviceCapabilities)
        {
            if (account.IsAccountDisabled)
                return AccountPlaybackState.Disabled;
            if (account.CanSignIn && !account.IsSignedIn)
                return AccountPlaybackState.RequiresSignIn;
            var protocols = account.Protocols ?? new List<string>();
            var capabilities = deviceCapabilities ?? new List<string>();
            return protocols.Count == 0 || protocols.Any(p => capabilities.Contains(p, StringComparer.OrdinalIgnoreCase))
                ? AccountPlaybackState.Ok
                : AccountPlaybackState.LacksCapability;
        }

        /// <summary>
        /// Links a service: cloud authorisation address, the platform's sign-in screen, then the
        /// outcome from the redirect. Raises exactly one of the three events.
        /// </summary>
        private async Task SignInAsync(string serviceId)
        {
            ApiErrorInfo error = null;
            var authorization = await _api.MakeRequest<AuthorizeServiceApiRequest, ServiceAuthorization, ApiErrorInfo>(
                req => req.ServiceId = serviceId, err => error = err);
            if (authorization?.AuthorizeUri == null || authorization.RedirectUri == null)
            {
                RaiseFailure(serviceId, error?.Error.ToString() ?? "authorize_failed");
                return;
            }

            Uri redirect;
            try
            {
                redirect = await _authenticator.Authenticate(authorization.AuthorizeUri, authorization.RedirectUri);
            }
            catch (Exception ex)
            {
                Logger.Error($"Service sign-in screen failed for {serviceId}: {ex}");
                RaiseFailure(serviceId, "authenticator_failed");
                return;
            }

            if (redirect == null)
            {
                Logger.Debug($"Service sign-in cancelled for {serviceId}");
                AuthenticationCancelled?.Invoke(this, EventArgs.Empty);
                return;
            }

            var query = ParseQuery(redirect.Query);
            if (query.TryGetValue("error", out var errorCode) || !query.TryGetValue("result", out var result) || result != "success")
            {
                RaiseFailure(serviceId, errorCode ?? "no_result");
                return;
            }

            Logger.Debug($"Service {serviceId} linked");
            Infrastructure.EventBus.EventBus.Raise(new ServiceSignedInEvent(serviceId));
            var accounts = await GetServiceAccounts();
            SignedInAccountsUpdated?.Invoke(this, accounts);
        }

        private void RaiseFailure(string serviceId, string errorCode)
        {
            Logger.Warning($"Service sign-in failed for {serviceId}: {errorCode}");
            AuthenticationFailure?.Invoke(this, new AuthenticationFailureEventArgs(serviceId, errorCode));
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                values[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
            }
            return values;
        }
    }
}
