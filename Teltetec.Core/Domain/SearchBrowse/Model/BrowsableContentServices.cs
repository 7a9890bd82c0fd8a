// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.Model.IBrowsableContentServices,
// BrowsableContentServices, BrowsableContentService and Recommendations (written from Raldalia.Application RadioViewModel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.SearchBrowse.Model
{
    /// <summary>
    /// The services whose catalogue can be browsed (radio providers and the like), and their groups.
    /// </summary>
    public interface IBrowsableContentServices
    {
        /// <summary>The browsable services; read from the cloud on first use and refreshed now and then.</summary>
        IEnumerable<BrowsableContentService> BrowsableServices { get; }

        /// <summary>
        /// The groups (categories or stations) under <paramref name="groupId"/> of a service, or its
        /// root groups when <paramref name="groupId"/> is null. Null on failure, with the reason in
        /// <see cref="LastBrowseApiError"/>.
        /// </summary>
        Task<List<RadioStationGroup>> GetGroups(string serviceId, string groupId);

        /// <summary>Why the last browse request failed; null after a success.</summary>
        ApiErrorInfo LastBrowseApiError { get; }
    }

    /// <summary>
    /// <see cref="IBrowsableContentServices"/> over the cloud's browse requests. One instance is shared
    /// (lazy singleton), so the service list is fetched once and refreshed in the background.
    /// </summary>
    public class BrowsableContentServices : IBrowsableContentServices
    {
        private static readonly TimeSpan RefreshAfter = TimeSpan.FromMinutes(30);
        private static readonly TimeSpan FirstLoadWait = TimeSpan.FromSeconds(10);

        private readonly IApi _api;
        private readonly object _lock = new object();
        private List<BrowsableContentService> _services;
        private DateTimeOffset _loadedAt;
        private Task _loading;

        /// <summary>Creates the list and starts reading it.</summary>
        public BrowsableContentServices(IApi api)
        {
            _api = api;
            StartLoad();
        }

        /// <inheritdoc />
        public IEnumerable<BrowsableContentService> BrowsableServices
        {
            get
            {
                Task loading;
                lock (_lock)
                {
                    loading = _services == null || DateTimeOffset.UtcNow - _loadedAt > RefreshAfter ? StartLoad() : null;
                }

                // The first read waits (bounded) for the cloud, as there is nothing to show before it;
                // later reads return the last list while a refresh runs.
                if (_services == null && loading != null && !loading.Wait(FirstLoadWait))
                {
                    Logger.Warning("Browsable services not received in time");
                }

                return _services ?? new List<BrowsableContentService>();
            }
        }

        /// <inheritdoc />
        public ApiErrorInfo LastBrowseApiError { get; private set; }

        /// <inheritdoc />
        public async Task<List<RadioStationGroup>> GetGroups(string serviceId, string groupId)
        {
            ApiErrorInfo error = null;
            var groups = await _api.MakeRequest<BrowseGroupsApiRequest, List<RadioStationGroup>, ApiErrorInfo>(r =>
            {
                r.ServiceId = serviceId;
                r.GroupId = groupId;
            }, e => error = e);

            LastBrowseApiError = groups == null ? error ?? new ApiErrorInfo { Error = ApiError.Unknown } : null;
            return groups;
        }

        private Task StartLoad()
        {
            lock (_lock)
            {
                if (_loading == null || _loading.IsCompleted)
                {
                    _loading = Task.Run(Load);
                }

                return _loading;
            }
        }

        private async Task Load()
        {
            try
            {
                var services = await _api.MakeRequest<GetBrowsableServicesApiRequest, List<BrowsableContentService>>();
                if (services != null)
                {
                    _services = services;
                    _loadedAt = DateTimeOffset.UtcNow;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Could not read the browsable services: {ex.Message}");
            }
        }
    }

    /// <summary>
    /// A service whose catalogue can be browsed.
    /// </summary>
    public class BrowsableContentService
    {
        /// <summary>Service id.</summary>
        [JsonProperty("service_id")]
        public string ServiceId { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("service_name")]
        public string ServiceName { get; set; }

        /// <summary>True when the service can list the tracks of its playlists.</summary>
        [JsonProperty("can_list_tracks")]
        public bool CanListTracks { get; set; }

        /// <summary>True when the service is browsed as radio (categories and stations).</summary>
        [JsonProperty("is_radio_browse")]
        public bool IsRadioBrowse { get; set; }
    }

    /// <summary>
    /// Content the cloud recommends to the user.
    /// </summary>
    public class Recommendations
    {
        /// <summary>The recommended items.</summary>
        [JsonProperty("content")]
        public List<RadioStationGroup> Content { get; set; } = new List<RadioStationGroup>();

        /// <summary>The recommended items that are playable stations.</summary>
        [JsonIgnore]
        public IEnumerable<RadioStationGroup> RadioStations => Content?.Where(c => c.IsStation) ?? Enumerable.Empty<RadioStationGroup>();
    }
}
