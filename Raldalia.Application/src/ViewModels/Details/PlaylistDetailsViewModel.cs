/*
 * Shows a playlist's details on top of the track-listing base class. Init reads the playlist from
 * JSON, sets the titles and Service, then calls the base Init. On each appearance, OnAppearing
 * picks the account for the playlist's service, sets the liked flag, Title and Id, then loads
 * data. Favouriting and presets act on the Playlist property.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using global::Raldalia.Core.Domain.Strings;
using Raldalia.Application.ViewModels.SoundSettings;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Details
{
    public class PlaylistDetailsViewModel : TrackListingDetailsViewModelBase
    {
        public PlaylistDetailsViewModel(IApi api) : base(api)
        {
        }

        /// <summary>
        /// Shows the creator's name next to the account name when it is known, otherwise only the
        /// account name.
        /// </summary>
        protected override string StandardSubtitleText
        {
	        get
	        {
				if (Playlist.Creator?.Name != null)
					return string.Format(Translation.playlistdetails_header_subtitlewithcreator, ServiceAccount.Name,
						Playlist.Creator?.Name);

				return string.Format(Translation.playlistdetails_header_subtitle, ServiceAccount.Name);
			}
		}

        protected override string LauncherSubtitleText
        {
	        get { return string.Format(Translation.details_playlist_launchertext, ServiceAccount.Name); }
        }

        public void Init(string playlistJson)
        {
            Playlist = JsonConvert.DeserializeObject<Playlist>(playlistJson);
            ViewTitle = Playlist.Name;
            Title = Playlist.Name;
            Service = Playlist.Service;

            // Called last, once Playlist and Service are set.
            Init();
        }

		public override async Task OnAppearing()
		{
			// Picks the first account whose ServiceId matches the playlist's service; a null list
			// gives null.
			await SetupServiceAccount((s) => s?.FirstOrDefault(x => x.ServiceId == Playlist.Service));

			await base.OnAppearing();

			var userTaste = await Tasty.Get();
			// Liked when any liked playlist has the same Id; a missing list counts as not liked.
			IsFavourite = userTaste.LikedPlaylists?.Any(x => x.Id == Playlist.Id) ?? false;

			var playlist = Playlist;
			Title = playlist.Name;
			Id = playlist.Id;

			// Called on every appearance; nothing here skips it when data is already loaded.
			await LoadData();
		}

		protected override void OnAddToPresetCommand()
		{
			// Type names are embedded so the presets screen can rebuild the concrete type.
			var json = JsonConvert.SerializeObject(Playlist, Formatting.None, new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All});
			ShowViewModel<PresetsViewModel>(new { deviceId = string.Empty, objectJson = json });
		}

		protected override async Task DoFavourite()
		{
			await Tasty.Add(Playlist);
		}

		protected override async Task DoUnfavourite()
		{
			await Tasty.Delete(Playlist);
		}
	}
}
