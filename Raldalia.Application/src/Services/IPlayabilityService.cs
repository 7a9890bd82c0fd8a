/*
 * Declares a contract for checking whether content can play, starting playback and assigning
 * presets, with overloads for playlists, dynamic content, service content and radio station
 * groups. Every member except the dynamic-content CanPlay is asynchronous, and all playback and
 * preset calls return a PlayabilityResult. Optional device, start index, account and profile
 * arguments default to null, so callers pass only what they have.
 */
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Application.Services
{
    public interface IPlayabilityService
    {
        Task Initialise();
        Task<PlayabilityResult> CanPlay(Playlist playlist, bool forBrowse);
        PlayabilityResult CanPlay(DynamicContent dynamicContent);
        Task<PlayabilityResult> CanPlay(ServiceContent serviceContent);
        /// <summary>
        /// Every Play overload takes allowDeviceSelection, defaulting to true; only the
        /// dynamic-content overload adds a profile id and a skipRemotePlayback flag.
        /// </summary>
        Task<PlayabilityResult> Play(ServiceContent track, AudioDeviceBase device = null, int? startIndex = null, bool allowDeviceSelection = true, ServiceAccount serviceAccount = null);
        Task<PlayabilityResult> Play(Playlist playlist, AudioDeviceBase device = null, int? startIndex = null, bool allowDeviceSelection = true, ServiceAccount serviceAccount = null);
        Task<PlayabilityResult> Play(RadioStationGroup radioStation, AudioDeviceBase device = null, bool allowDeviceSelection = true);
        Task<PlayabilityResult> Play(DynamicContent dynamicContent, AudioDeviceBase device = null, ServiceAccount serviceAccount = null, string profileId = null, bool allowDeviceSelection = true, bool skipRemotePlayback = false);
        /// <summary>
        /// Preset slots are given as a plain int, and each overload accepts an optional user
        /// profile id.
        /// </summary>
        Task<PlayabilityResult> SetAsPreset(Playlist playlist, int presetNumber, AudioDeviceBase device = null, string userProfileId = null);
        Task<PlayabilityResult> SetAsPreset(RadioStationGroup radioStation, int presetNumber, AudioDeviceBase device = null, string userProfileId = null);
        Task<PlayabilityResult> SetAsPreset(DynamicContent dynamicContent, int presetNumber, AudioDeviceBase device = null, string userProfileId = null);
    }
}
