/*
 * Playback surface for players: state, current track and source details, transport controls, and
 * events for stop, state, track and player changes. IPlayer extends IPlayerCapabilities, so every
 * player also exposes the capability flags and like and dislike actions declared below.
 */
using System;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Teltetec.Core.Infrastructure.CoreTypes;
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model.Radio
{
	public interface IPlayer : IPlayerCapabilities
	{
		event EventHandler PlaybackStopped;
		event EventHandler<PlayerState> PlayerStateChanged;
		event EventHandler<Track> TrackChanged;
		event EventHandler<IPlayer> PlayerChanged;

		PlayerState PlayerState { get; }

		bool IsInternetRadioStation { get; }

		string Service { get; }

		string SourceName { get; }

		string DeviceName { get; }

		string DeviceId { get; }

		string PlayableId { get; }

        /// <summary>
        /// A delegate set by the caller that maps a string to an awaitable AnalyticsPlayable.
        /// </summary>
        Func<string, System.Threading.Tasks.Task<AnalyticsPlayable>> GetPlayContextForAnalyticsAction { get; set; }

		Track GetCurrentPlayingTrack();

		void Pause();
		void Play();
        void SkipNext();
        void SkipPrevious();

	    void SetExternalMode(bool external);
	}

    /// <summary>
    /// Flags callers can check before they offer skip, like, AirPlay or preset actions.
    /// </summary>
    public interface IPlayerCapabilities
    {
        bool SupportsSkip { get; }
        bool SupportsSkipPrevious { get; }
        bool SupportsLike { get; }
        bool SupportsDislike { get; }
        bool SupportsAirPlay { get; }
        bool IsSpotifyConnect { get; }
        bool CanPresetSpotifyPlaylist { get; }
		void Like();
        void Dislike();
        void Unlike();
        void Undislike();
    }
}
