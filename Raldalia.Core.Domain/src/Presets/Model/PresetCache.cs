/*
 * Fills names, artwork and summary text for presets whose channel type starts with the default
 * type, ignoring case. The list overload loads the user id first, copies what it can from the
 * cached preset list, and then fetches the remaining incomplete presets from the API at the same
 * time. Each fetched preset is appended to that cached list. A static semaphore shared by every
 * instance serializes the load-modify-save of the cache. The single-preset overload uses the user
 * id left by the last list call, which is null if none has run.
 */
using System.Collections.Generic;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Domain.Playables.Model;
using System.Linq;
using Teltetec.Core.Domain.SearchBrowse.Playables.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Authentication;
using System.Threading.Tasks;
using System.Threading;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Domain.DeltaModule.Model;

namespace Raldalia.Core.Domain.Presets.Model
{
    public class PresetCache : IPresetCache
    {
        /// <summary>
        /// Static with a count of 1, so only one UpdateCache across all instances loads, changes
        /// and saves the list at a time; otherwise parallel fetches could overwrite each other's
        /// additions.
        /// </summary>
        static SemaphoreSlim _cacheUpdateSemaphore = new SemaphoreSlim(1);

        private readonly IApi _api;
        private readonly IServiceAccounts _serviceAccounts;
        private readonly IPresetInfoRepository _presetsRepo;
        private readonly IUserCredentialsRepository _userCreds;

        /// <summary>
        /// Passed to UpdateSummaryText to tell the user's own taste stations from another user's.
        /// </summary>
        private string _userId;

        public PresetCache(IApi api,
            IServiceAccounts serviceAccounts,
            IPresetInfoRepository presetsRepo,
            IUserCredentialsRepository userCreds)
        {
            _api = api;
            _serviceAccounts = serviceAccounts;
            _presetsRepo = presetsRepo;
            _userCreds = userCreds;
        }

        /// <summary>
        /// Populate names, artwork etc for all presetInfos provided (null preset names)
        /// </summary>
        public async Task PopulateAdditionalInfo(List<PresetInfo> presetInfos)
        {
            // Loaded before any fetch starts, so every concurrent single-preset call below sees
            // this user's id.
            var userIds = await _userCreds.GetCredentialsAsync();
            _userId = userIds.Id;

            var cachedValues = await _presetsRepo.Load();
            if (cachedValues != null)
            {
                foreach (var presetInfo in presetInfos)
                {
                    // A case-insensitive prefix test, so for example "TELTETEC" passes here.
                    // PresetInfo builds summaries only for an exact "teltetec", so such presets
                    // keep an empty summary and stay incomplete.
                    if (presetInfo.ChannelType.StartsWith(PresetInfo.DefaultChannelType,
                        System.StringComparison.OrdinalIgnoreCase))
                    {
                        TryPopulateFromCache(presetInfo, cachedValues);
                    }
                }
            }

            var tasks = new List<Task>();
            // Filtering after the cache pass skips presets already filled from cache; the
            // remaining fetches are started together and awaited as one.
            foreach (var presetInfo in presetInfos
                .Where(x => !x.IsFullyPopulated && x.ChannelType.StartsWith(PresetInfo.DefaultChannelType,
                System.StringComparison.OrdinalIgnoreCase)))
            {
                tasks.Add(PopulateAdditionalInfo(presetInfo));
            }

            if (tasks.Count > 0)
            {
                await Task.WhenAll(tasks.ToArray());
            }
        }

        /// <summary>
        /// Populate name, artwork etc for a single preset
        /// </summary>
        public async Task PopulateAdditionalInfo(PresetInfo preset)
        {
            if (preset.ChannelType.StartsWith(PresetInfo.DefaultChannelType, System.StringComparison.OrdinalIgnoreCase))
            {
                // Looks up the playable by StationId; a null result leaves the preset unchanged
                // and uncached.
                var playable = await _api.MakeRequest<GetUserPlayableApiRequest, Playable>(req =>
                {
                    req.PlayableId = preset.StationId;
                });

                if (playable != null)
                {
                    var services = await _serviceAccounts.GetServices();
                    // A missing service list or service gives an empty name, which selects the
                    // no-service summary texts.
                    var service = services?.FirstOrDefault(x => x.ServiceId == playable?.Parameters?.Service);
                    var serviceName = service?.Name ?? string.Empty;

                    // Prefers the first entry of ImageSet and falls back to ImageUris.
                    if (playable.ImageSet != null && playable.ImageSet.Count > 0)
                    {
                        preset.Images = playable.ImageSet[0];
                    }
                    else
                    {
                        preset.Images = playable.ImageUris;
                    }

                    preset.StationName = CreateStationName(playable);
                    preset.UpdateSummaryText(playable?.Parameters?.GetUnderlyingType(), serviceName, playable, _userId);

                    // Appended without removing older entries for the same station, so the cached
                    // list can hold duplicates.
                    await UpdateCache(preset);
                }
            }
        }

        private string CreateStationName(Playable playable)
        {
            // Reverting Genre Stations to default taste titles
            if (playable.Parameters != null && playable.Parameters.IsTasteVariant)
            {
                var genres = playable.Parameters.Filters?.Genres;
                if (genres != null && genres.Count > 0)
                {
                    return genres[0].Name;
                }

                return Strings.Translation.home_heading_playme; //hasn't been made with genres or created by user
            }

            return playable.Name;
        }

        private void TryPopulateFromCache(PresetInfo info, List<PresetInfo> cached)
        {
            if (cached != null)
            {
                foreach (var present in cached)
                {
                    // Once a match with a non-empty summary is copied, the preset counts as fully
                    // populated, so later entries cannot overwrite it. The first such match wins,
                    // and matches with empty summaries are skipped over.
                    if (MatchesAndNeedsUpdating(info, present))
                    {
                        info.StationName = present.StationName;
                        info.Images = present.Images;
                        info.SummaryText = present.SummaryText;
                    }
                }
            }
        }

        private bool MatchesAndNeedsUpdating(PresetInfo info, DevicePreset preset)
        {
            // ChannelType and StationId must match exactly, case included.
            return info.ChannelType == preset.ChannelType &&
                info.StationId == preset.StationId &&
                !info.IsFullyPopulated;
        }

        private async Task UpdateCache(PresetInfo info)
        {
            await _cacheUpdateSemaphore.WaitAsync();
            try
            {
                var presets = await _presetsRepo.Load();
                if (presets == null)
                {
                    presets = new List<PresetInfo>();
                }

                // Removes the oldest entry only when there are more than 50. A loaded list of 51
                // drops to 50 and the append brings it back to 51, so the list stays at 51.
                if (presets.Count > 50)
                {
                    presets.RemoveAt(0);
                }

                presets.Add(info);
                // Saving inside the semaphore makes load, change and save one step relative to
                // other callers.
                await _presetsRepo.Save(presets);
            }
            finally
            {
                _cacheUpdateSemaphore.Release();
            }
        }
    }
}
