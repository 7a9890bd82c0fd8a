/*
 * Shows an album's details. Init turns the album JSON into Playlist and sets the titles and
 * service. OnAppearing then picks the matching service account before the base setup, reads
 * whether the album is liked and loads the tracks. Favouriting adds the album to the taste
 * profile, and unfavouriting deletes it.
 */
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Strings;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Details
{
	public class AlbumDetailsViewModel : TrackListingDetailsViewModelBase
	{
		private readonly IPlayabilityService _playability;

		public AlbumDetailsViewModel(IApi api, IPlayabilityService playability) : base(api)
		{
			_playability = playability;
		}

		protected override string StandardSubtitleText => Playlist.ArtistName;

		protected override string LauncherSubtitleText => string.Format(Translation.details_album_launchertext, ServiceAccount.Name);

		protected override bool SupportsSpotifyPresets => false;

		/// <summary>
		/// Must run before OnAppearing, which reads Playlist.Service and Playlist.Id.
		/// </summary>
		public void Init(string playlistJson)
		{
			Playlist = JsonConvert.DeserializeObject<Playlist>(playlistJson);

			ViewTitle = Playlist.Name;
			Title = Playlist.Name;

			Service = Playlist.Service;

			Init();
		}

		public override async Task OnAppearing()
		{
			// Runs ahead of base.OnAppearing because the base derives IsLauncherService and
			// SubTitle from ServiceAccount. If no account matches, the account is null and the
			// standard subtitle is shown.
			await SetupServiceAccount(s => s.FirstOrDefault(x => x.ServiceId == Playlist.Service));
			await base.OnAppearing();

			var profiles = await Tasty.Get(true);
			// A null LikedAlbums list counts as not liked.
			IsFavourite = profiles.LikedAlbums?.Any(x => x.Id == Playlist.Id) ?? false;

			Id = Playlist.Id;
			await LoadData();
		}

		protected override void OnAddToPresetCommand()
		{
			// TypeNameHandling.All writes type names into the JSON, so a deserializer with the
			// same setting can rebuild the concrete type.
			ShowViewModel<PresetsViewModel>(new
			{
				deviceId = string.Empty,
				objectJson = JsonConvert.SerializeObject(Playlist, Formatting.None,
					new JsonSerializerSettings
					{
						TypeNameHandling = TypeNameHandling.All
					})
			});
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
