// Replaces the maker's missing Teltetec.Core.Infrastructure.Config.IConfigManager, ConfigManager,
// IConfigRepository, ConfigRepository and GetAppConfigApiRequest.
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Teltetec.Core.Infrastructure.Config
{
    /// <summary>
    /// Holds the app configuration from the cloud.
    /// </summary>
    public interface IConfigManager
    {
        /// <summary>The configuration; null until one has been loaded.</summary>
        AppConfig AppConfig { get; }

        /// <summary>True when the last fetch failed.</summary>
        bool ErrorGettingConfig { get; }

        /// <summary>Why the last fetch failed; null when it succeeded (or none was made).</summary>
        ApiError? LastConfigError { get; }

        /// <summary>
        /// Fetches the configuration only when there is none, it is stale, or it was fetched for the
        /// other kind of user (<paramref name="userConfig"/>: signed in).
        /// </summary>
        Task RefreshIfRequired(bool userConfig);

        /// <summary>Fetches the configuration regardless (for the user when one is signed in).</summary>
        Task ResetAppConfig();

        /// <summary>Forgets the configuration.</summary>
        void Clear();
    }

    /// <summary>
    /// Stores the app configuration between launches.
    /// </summary>
    public interface IConfigRepository : IRepository<AppConfig>
    {
    }

    /// <summary>
    /// Keeps the configuration under "appConfig" in the normal cache (wiped with it).
    /// </summary>
    public class ConfigRepository : RepositoryBase<AppConfig>, IConfigRepository
    {
        /// <summary>Creates the repository.</summary>
        public ConfigRepository(ICacheManager cacheManager) : base("appConfig", cacheManager)
        {
        }
    }

    /// <summary>
    /// Keeps the app configuration in memory and in <see cref="IConfigRepository"/>, fetching it with
    /// <see cref="GetAppConfigApiRequest"/>. One fetch runs at a time.
    /// </summary>
    public class ConfigManager : IConfigManager
    {
        private static readonly TimeSpan MaxAge = TimeSpan.FromHours(1);
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private readonly IApi _api;
        private readonly IConfigRepository _repository;
        private readonly IUserCredentialsRepository _credentials;
        private AppConfig _appConfig;
        private ApiError? _lastConfigError;
        private bool _triedStored;

        /// <summary>Creates the manager.</summary>
        public ConfigManager(IApi api, IConfigRepository repository, IUserCredentialsRepository credentials)
        {
            _api = api;
            _repository = repository;
            _credentials = credentials;
        }

        /// <inheritdoc />
        public AppConfig AppConfig => _appConfig;

        /// <inheritdoc />
        public bool ErrorGettingConfig => _lastConfigError.HasValue;

        /// <inheritdoc />
        public ApiError? LastConfigError => _lastConfigError;

        /// <inheritdoc />
        public async Task RefreshIfRequired(bool userConfig)
        {
            // Screens shown while signed out (e.g. the forgotten password one) ask for the user's config too.
            userConfig = userConfig && (await _credentials.GetCredentialsAsync().ConfigureAwait(false))?.AccessToken != null;
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_appConfig == null && !_triedStored)
                {
                    _triedStored = true;
                    _appConfig = await _repository.Load().ConfigureAwait(false);
                }
                if (_appConfig != null && _appConfig.IsUserConfig == userConfig && DateTimeOffset.UtcNow - _appConfig.FetchedAt < MaxAge)
                {
                    return;
                }
                await FetchAsync(userConfig).ConfigureAwait(false);
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <inheritdoc />
        public async Task ResetAppConfig()
        {
            var userConfig = (await _credentials.GetCredentialsAsync().ConfigureAwait(false))?.AccessToken != null;
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                await FetchAsync(userConfig).ConfigureAwait(false);
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <inheritdoc />
        public void Clear()
        {
            Logger.Debug("Clearing app config");
            _appConfig = null;
            _lastConfigError = null;
            _triedStored = true;
            _repository.Delete().AndLogExceptions();
        }

        private async Task FetchAsync(bool userConfig)
        {
            ApiError? error = null;
            AppConfig config;
            try
            {
                config = await _api.MakeRequest<GetAppConfigApiRequest, AppConfig, ApiErrorInfo>(
                    r => r.UserConfig = userConfig, e => error = e.Error).ConfigureAwait(false);
            }
            catch (AuthenticationFailureException ex)
            {
                config = null;
                error = ApiError.Unauthenicated;
                Logger.Warning(ex.Message);
            }
            if (config == null)
            {
                _lastConfigError = error ?? ApiError.Empty;
                Logger.Warning($"Getting app config failed: {_lastConfigError}");
                return;
            }
            config.FetchedAt = DateTimeOffset.UtcNow;
            config.IsUserConfig = userConfig;
            _appConfig = config;
            _lastConfigError = null;
            await _repository.Save(config).ConfigureAwait(false);
            Logger.Debug($"App config loaded ({(userConfig ? "user" : "territory")}): {config.Services?.Count ?? 0} services");
        }
    }

    /// <summary>
    /// Gets the app configuration: GET v1/config with client credentials when signed out,
    /// GET v1/user/config/app with the user's token when signed in.
    /// </summary>
    public class GetAppConfigApiRequest : ApiRequestBase<AppConfig>
    {
        /// <summary>True to get the signed-in user's configuration.</summary>
        public bool UserConfig { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => UserConfig ? "v1/user/config/app" : "v1/config";

        /// <inheritdoc />
        public override bool IsUserAuthenticatedRequest => UserConfig;

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => !UserConfig;

        /// <inheritdoc />
        protected override AppConfig ParseResponse(ApiResponse<string> response) =>
            JsonConvert.DeserializeObject<AppConfig>(response.Result);
    }
}
