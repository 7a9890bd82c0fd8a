/*
 * Extension helpers for several jobs. They join strings with a distinct last separator and decide
 * whether an external audio source counts as active. They also read the app config to tell whether
 * no service can play dynamic content and whether Spotify is configured as link-only.
 */
using System.Collections.Generic;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Domain.DeltaModule.Model;

namespace Raldalia.Core.Domain
{
    public static class Extensions
    {
        public static string Join(this IEnumerable<string> strings, string separator, string finalSeparator)
        {
            // An empty sequence returns null and a single item is returned alone. For example,
            // ["a","b","c"] with ", " and " and " gives "a, b and c".
            var s = strings.ToArray();

            if (s.Length == 0)
                return null;
            if (s.Length == 1)
                return s[0];
            return string.Join(separator, s.Take(s.Length - 1)) + finalSeparator + s.Last();

        }

        /// <summary>
        /// What counts as active depends on the source: Tune_IN when Limbo or Connectable,
        /// Spotify when A2DPStreaming or Connected, DMP only when Limbo. Any other
        /// source or a null info gives false.
        /// </summary>
        public static bool IsExternalSourceActive(this AudioSourceInfo sourceInfo)
        {
            if (sourceInfo == null)
                return false;
            if (sourceInfo.Source == AudioSource.Tune_IN)
                return
                    sourceInfo.State == AudioSourceState.Limbo ||
                    sourceInfo.State == AudioSourceState.Connectable;
            if (sourceInfo.Source == AudioSource.Spotify)
                return
                    sourceInfo.State == AudioSourceState.A2DPStreaming ||
                    sourceInfo.State == AudioSourceState.Connected;
        	 return sourceInfo.Source == AudioSource.DMP &&
        	 	sourceInfo.State == AudioSourceState.Limbo;
            
        }

        public static bool IsRadioOnlyTerritory(this IConfigManager configManager)
        {
            // A missing AppConfig counts as not radio-only. Otherwise the result is true when no
            // service reports CanPlayDynamic.
            if (configManager.AppConfig == null) return false;

            var playableServices = configManager.AppConfig.GetServicesThat(x => x.CanPlayDynamic);

            return playableServices.Count == 0;
        }

        public static bool HomeViewIsRadioHome(this IConfigManager configManager)
        {
            if (configManager.AppConfig == null) return false;

            var playableServices = configManager.AppConfig.GetServicesThat(x => x.CanPlayDynamic);

            // Same test as IsRadioOnlyTerritory, but it also requires that Spotify is not
            // link-only. The && short-circuits, so IsSpotifyLinkOnly runs only when no service is
            // playable.
            return playableServices.Count == 0 && !configManager.IsSpotifyLinkOnly();
        }

        public static bool IsSpotifyLinkOnly(this IConfigManager configManager)
        {
            // Unlike the two methods above, this does not check AppConfig for null.
            // HomeViewIsRadioHome calls it only after its own null check.
            var spotify = configManager.AppConfig.ThirdPartyServiceConfigs.FirstOrDefault(x => x.Id == "spotify");

            // When the config has no entry with id "spotify", the result is not link-only.
            return spotify != null && spotify.IsLinkOnly;
        }
    }
}
