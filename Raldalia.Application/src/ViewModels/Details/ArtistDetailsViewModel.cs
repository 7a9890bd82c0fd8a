/*
 * Shows an artist's details page. Init reads the artist from JSON, and OnAppearing must run after
 * it because it reads Artist. On its first load, OnAppearing picks the service account, sets the
 * liked flag and requests the artist view. It then turns the first returned group into a biography
 * group, marks which groups get a See All button, and fills ContentGroups. _fullBio holds the
 * formatted biography; the expand toggle and TruncatedBio both read it to switch between full and
 * shortened text.
 */
using System;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using global::Raldalia.Core.Domain.Views.Api;
using global::Raldalia.Core.Domain.Views.Model;
using global::Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.WebBrowser;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Raldalia.Application.Services;
using System.Linq;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Application.ViewModels.SoundSettings;

namespace Raldalia.Application.ViewModels.Details
{
	public class ArtistDetailsViewModel : DetailsViewModelBase
	{
		private readonly IApi _api;
        private readonly IMvxWebBrowserTask _webBrowser;
        private readonly IPlayabilityService _playability;

        /// <summary>
        /// Holds the formatted full biography, set once per load, so the toggle can switch text
        /// without a new request.
        /// </summary>
        private bool _biographyExpanded;
	    private string _fullBio;
	    private Artist _artist;

        /// <summary>
        /// Each command is built on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        private MvxCommand<ArtistDetailsContentGroup> _expandBiographyCommand;
        private MvxCommand<ArtistDetailsContentGroup> _wikipediaLinkCommand;
        private MvxCommand<ArtistDetailsContentGroup> _wikipediaAttributionCommand;
        private MvxCommand<ContentGroup> _navigateToSeeMoreCommand;

        public MvxObservableCollection<ContentGroup> ContentGroups { get; } = new MvxObservableCollection<ContentGroup>();

		public ArtistDetailsViewModel(IApi api, IMvxWebBrowserTask webBrowser, IPlayabilityService playability)
		{
			_api = api;
            _webBrowser = webBrowser;
            _playability = playability;
		}

        public MvxCommand<ArtistDetailsContentGroup> ExpandBiographyCommand => _expandBiographyCommand ?? (_expandBiographyCommand = new MvxCommand<ArtistDetailsContentGroup>(OnExpandBiographyCommand));
	    public MvxCommand<ArtistDetailsContentGroup> WikipediaLinkCommand => _wikipediaLinkCommand ??
	                                                                         (_wikipediaLinkCommand =
	                                                                             new MvxCommand<ArtistDetailsContentGroup>(
	                                                                                 OnWikipediaLinkCommand));
	    public MvxCommand<ArtistDetailsContentGroup> WikipediaAttributionCommand => _wikipediaAttributionCommand ??
	                                                                                (_wikipediaAttributionCommand =
	                                                                                    new MvxCommand<ArtistDetailsContentGroup>(
	                                                                                        OnWikipediaAttributionCommand));
	    public MvxCommand<ContentGroup> NavigateToSeeMoreCommand => _navigateToSeeMoreCommand ??
	                                                                (_navigateToSeeMoreCommand =
	                                                                    new MvxCommand<ContentGroup>(OnNavigateToSeeMore));

        public Artist Artist
		{
			get { return _artist; }
			set { SetProperty(ref _artist, value); }
		}

		public bool BiographyExpanded
		{
			get { return _biographyExpanded; }
			set { SetProperty(ref _biographyExpanded, value); }
		}

		protected override string StandardSubtitleText => Translation.details_artist_subtitle;
	    protected override string LauncherSubtitleText => string.Format(Translation.details_artist_launchertext, ServiceAccount.Name);

        /// <summary>
        /// Expects the JSON of an Artist. The image is the largest thumbnail, or null when the
        /// artist has none.
        /// </summary>
        public void Init(string artistJson)
		{
			Artist = JsonConvert.DeserializeObject<Artist>(artistJson);
			ViewTitle = Artist.Name;
			Title = Artist.Name;
			ImageUri = Artist.ImageUrl?.Biggest;
		}

		public override async Task OnAppearing()
		{
			// The account comes from the playability check for this artist; the account list
			// passed to the lambda is ignored.
			await SetupServiceAccount((s) => Playability.CanPlay(Artist).ServiceAccount);

            await base.OnAppearing();

			// When groups are already present the page was loaded before, so returning here avoids
			// a second request and keeps the current biography state.
			if (ContentGroups.Count > 0)
			{
				return;
			}

			IsBusy = true;

            var userTaste = await Tasty.Get();
            // Liked when any liked artist has the same Id; a missing list counts as not liked.
            IsFavourite = userTaste.LikedArtists?.Any(x => x.Id == Artist.Id) ?? false;

			var artistDetails = await _api.MakeRequest<ArtistViewApiRequest, ArtistDetails, ApiErrorInfo>(req =>
			{
				req.Id = Artist.Id;
				// Limits each group to five items; the full lists are reached through See All.
				req.ItemsPerPage = 5;
			}, HandleApiErrorAndGoBack);

			IsBusy = false;

			// The first group is taken to hold the artist itself, whose first entry carries the
			// biography.
			if (artistDetails != null && artistDetails.Content.Count > 0 && artistDetails.Content[0].Artists.Count > 0)
			{
				var artist = artistDetails.Content[0].Artists[0];
				var bio = artist.Bio?.Text;

				_fullBio = FormatBio(bio);

				var biography = new ArtistDetailsContentGroup
				{
					GroupName = artistDetails.Content[0].GroupName,
					Biography = TruncatedBio(),
					WikipediaLink = artist.Bio?.Link
				};

				// The first group is always removed and comes back as the biography group only
				// when Bio is non-null. An artist without Bio therefore loses that group. A Bio
				// with empty text still gives a group whose Biography is null.
				artistDetails.Content.RemoveAt(0);

				if (artist.Bio != null)
				{
					artistDetails.Content.Insert(0, biography);
				}

				// Runs after the biography group is inserted, so that group's flag is set by name
				// like the others.
				SetSeeAllState(artistDetails.Content);

				ContentGroups.ReplaceWith(artistDetails.Content);
			}
		}
		
		protected override async Task OnPlay()
		{
			await ShowLauncherPromptIfRequired(() => CanPlay(Artist), async () =>
			{
				HandlePlayabilityResult(await Playability.Play(Artist, null, ServiceAccount));
			});
		}

		protected override void OnAddToPresetCommand()
		{
			// TypeNameHandling.All writes type names into the JSON, so the presets screen can
			// rebuild the concrete type; no device is chosen here.
			var json = JsonConvert.SerializeObject(Artist, Formatting.None, new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All});
			ShowViewModel<PresetsViewModel>(new {deviceId = string.Empty, objectJson = json});
		}

		/// <summary>
		/// Only ServiceContent items of type album or song do anything; other items and types are
		/// ignored. The song task is not awaited, and its exceptions are logged.
		/// </summary>
		protected override void OnItemSelectedCommand(object item)
		{
			if (item is ServiceContent content)
			{
				switch (content.Type)
				{
					case "album":
						OnAlbumSelected(content);
						break;
					case "song":
						OnTrackSelected(content).AndLogExceptions();
						break;
				}
			}
		}

		protected override async Task OnTrackSelected(ServiceContent content)
		{
			var result = await _playability.Play(content, serviceAccount: ServiceAccount);
			HandlePlayabilityResult(result);
		}

		protected override async Task DoFavourite()
		{
			await Tasty.Add(Artist);
		}

		protected override async Task DoUnfavourite()
		{
			await Tasty.Delete(Artist);
		}

		private bool CanPlay(Artist artist)
		{
			// Playable only when the outcome is Ok; any other outcome suppresses the play.
			return Playability.CanPlay(Artist).Outcome == PlayabilityResult.ResultOutcome.Ok;
		}

		/// <summary>
		/// Matches on the localised group names. For example, the albums group gets true and every
		/// other group gets false, which also clears flags left from earlier data.
		/// </summary>
		private void SetSeeAllState(System.Collections.Generic.IEnumerable<ContentGroup> contentGroups)
		{
			foreach (var contentGroup in contentGroups)
			{
				if (contentGroup.GroupName == Translation.details_artist_albums || contentGroup.GroupName == Translation.details_artist_songs)
				{
					contentGroup.ShowSeeAllButton = true;
				}
				else
				{
					contentGroup.ShowSeeAllButton = false;
				}
			}
		}

		/// <summary>
		/// The group type picks the screen: Album opens all albums, Track opens all tracks, and any
		/// other type does nothing. Both screens get the group's service and the artist Id.
		/// </summary>
		private void OnNavigateToSeeMore(ContentGroup group)
		{
			switch (group.GroupType)
			{
				case ItemResultType.Album:
	                ShowViewModel<AllAlbumsViewModel>(new { serviceId = group.Service, artistId = Artist.Id });
					break;
				case ItemResultType.Track:
	                ShowViewModel<AllTracksViewModel>(new { serviceId = group.Service, artistId = Artist.Id });
					break;
			}
		}

	    /// <summary>
	    /// Null or empty text gives null. Otherwise trailing newlines are cut and each remaining
	    /// newline becomes two platform newlines, so "A\nB\n" becomes A, a blank line, then B.
	    /// </summary>
	    private string FormatBio(string bioText)
	    {
	        if (string.IsNullOrEmpty(bioText))
	        {
	            return null;
	        }

	        return bioText.TrimEnd('\n').Replace("\n", $"{System.Environment.NewLine}{System.Environment.NewLine}");
	    }

	    /// <summary>
	    /// Flips the group's flag and swaps its text to match. BiographyExpanded is flipped
	    /// separately as a page-level copy of the toggle.
	    /// </summary>
	    private void OnExpandBiographyCommand(ArtistDetailsContentGroup bio)
	    {
	        bio.IsExpanded = !bio.IsExpanded;

	        if (bio.IsExpanded)
	        {
	            bio.Biography = _fullBio;
	        }
	        else
	        {
	            bio.Biography = TruncatedBio();
	        }

	        BiographyExpanded = !BiographyExpanded;
	    }

	    /// <summary>
	    /// Null bios and bios shorter than 200 characters are returned whole. Longer ones are cut
	    /// to 147 characters, then back to the last space, and "..." is added. For example, with
	    /// the last space at index 140, the result is the first 140 characters plus "...". With no
	    /// space, all 147 characters are kept.
	    /// </summary>
	    private string TruncatedBio()
	    {
	        const int CutOffLength = 147;

	        if (_fullBio == null || _fullBio.Length < 200)
	        {
	            return _fullBio;
	        }

	        var fullBioStart = _fullBio.Substring(0, CutOffLength);
	        var spaceBefore = fullBioStart.LastIndexOf(" ", StringComparison.OrdinalIgnoreCase);
	        if (spaceBefore < 0)
	        {
	            return $"{fullBioStart}...";
	        }
	        return $"{fullBioStart.Remove(spaceBefore)}...";
	    }

	    /// <summary>
	    /// Opens the group's link, which is null when the biography had none.
	    /// </summary>
	    private void OnWikipediaLinkCommand(ArtistDetailsContentGroup bio)
	    {
	        _webBrowser.ShowWebPage(bio.WikipediaLink);
	    }

	    /// <summary>
	    /// Opens a fixed licence page; the group passed in is not used.
	    /// </summary>
	    private void OnWikipediaAttributionCommand(ArtistDetailsContentGroup bio)
	    {
	        _webBrowser.ShowWebPage("http://en.wikipedia.org/wiki/Wikipedia:Text_of_Creative_Commons_Attribution-ShareAlike_3.0_Unported_License");
	    }
	}
}
