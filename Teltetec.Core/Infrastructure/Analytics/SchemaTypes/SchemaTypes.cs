// Replaces the maker's missing Teltetec.Core.Infrastructure.Analytics.SchemaTypes: the analytics enums and AnalyticsPlayable.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Infrastructure.Analytics.SchemaTypes
{
    /// <summary>What kind of analytics record.</summary>
    public enum AnalyticsEventType
    {
        /// <summary>The app started.</summary>
        AppStarted,
        /// <summary>A user action on on-demand music.</summary>
        OnDemandMusicTrafficMonitoring,
        /// <summary>A user action on on-demand audio (radio).</summary>
        OnDemandAudioTrafficMonitoring
    }

    /// <summary>What the user did.</summary>
    public enum AnalyticsActionType
    {
        /// <summary>Liked.</summary>
        Like,
        /// <summary>Disliked.</summary>
        Dislike,
        /// <summary>Took back a like.</summary>
        Unlike,
        /// <summary>Took back a dislike.</summary>
        Undislike,
        /// <summary>Started playing content.</summary>
        ContentStart
    }

    /// <summary>What the action was done to.</summary>
    public enum AnalyticsTargetType
    {
        /// <summary>A playable (mix, playlist...).</summary>
        Playable,
        /// <summary>An internet radio station.</summary>
        InternetRadioStation
    }

    /// <summary>
    /// The playable that was playing when the user acted.
    /// </summary>
    public class AnalyticsPlayable
    {
        /// <summary>Playable's name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Playable's id.</summary>
        [JsonProperty("playable_id")]
        public string PlayableId { get; set; }

        /// <summary>Owner's user id.</summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>The playable's parameters as the cloud gave them.</summary>
        [JsonProperty("parameters")]
        public JObject RawParameters { get; set; }
    }
}
