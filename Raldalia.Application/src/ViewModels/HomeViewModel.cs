/*
 * Drives the home screen. On each appearance it loads home content from the view content store,
 * filters and trims the groups, and adds See All placeholders. It then merges the result into the
 * bound ContentGroups collection. The first load, made while the collection is empty, reads
 * through GetHomeView behind a spinner. Later loads call RefreshHome and fall back to GetHomeView
 * when the refresh is empty. The merge replaces the whole collection when the set of groups
 * changed; otherwise it swaps only changed item lists in place. Selection commands route to detail
 * or See All views.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Raldalia.Application.Services;
using Raldalia.Core.Domain;
using Raldalia.Core.Domain.Content.Model;
using Raldalia.Core.Domain.Strings;
using Raldalia.Core.Domain.Views.Model;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Application.ViewModels.Personalisation;
using Raldalia.Application.ViewModels.Radio;

using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;

using MvvmCross.Core.ViewModels;

using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels
{
	public class HomeViewModel : ViewModelBase
	{
		#region Fields

		private readonly IAudioDeviceManager _audiodeviceman;
		private readonly IViewContentStore _viewContentStore;
		private readonly IUserAccount _userAccount;
		private readonly IAppLauncher _appLauncher;
		private readonly IConfigManager _configManager;

		private bool _showError;

		#endregion

		#region Constructors

		public HomeViewModel(IAudioDeviceManager audiodeviceman, IViewContentStore viewContentStore, IUserAccount userAccount, IAppLauncher appLauncher, IConfigManager configManager)
		{
			_audiodeviceman = audiodeviceman;
			_viewContentStore = viewContentStore;
            _userAccount = userAccount;
            _appLauncher = appLauncher;
            _configManager = configManager;

            _userAccount.UserStateChanged += OnUserStateChanged;

            ViewTitle = Translation.music_viewtitle;
		}

		#endregion

		#region Properties

        public Home Content { get; private set; } = new Home();

        public MvxObservableCollection<ContentGroup> ContentGroups { get; private set; } = new MvxObservableCollection<ContentGroup> ();

		/// <summary>
		/// Each command getter builds a new command object on every read, so commands hold no state
		/// between reads.
		/// </summary>
		public MvxCommand<RadioStationGroup> RadioStationSelectedCommand
		{
			get { return new MvxCommand<RadioStationGroup>(OnRadioStationSelected); }
		}

		public MvxCommand<Playlist> PlaylistSelectedCommand
		{
			get { return new MvxCommand<Playlist>(OnPlaylistSelected); }
		}

		public MvxCommand<Artist> ArtistMixSelectedCommand
		{
			get { return new MvxCommand<Artist>(OnArtistSelected); }
		}

		public MvxCommand<MyMix> MyMixSelectedCommand
		{
			get { return new MvxCommand<MyMix>(OnMyMixSelected); }
		}

		public MvxCommand NavigateToAddArtistsCommand
		{
			get { return new MvxCommand(OnNavigateToAddArtistsSelected); }
		}

		public string ErrorMessage { get; set; } = Translation.general_networkerror_unexpected;

		/// <summary>
		/// Retry reruns the whole OnAppearing load, including the choice between the first-load and
		/// refresh paths.
		/// </summary>
		public MvxAsyncCommand ReloadViewCommand { get { return new MvxAsyncCommand(OnAppearing);} }

		public MvxCommand<BrowsableGroup> BrowsableGroupSelectedCommand { get { return new MvxCommand<BrowsableGroup>(OnBrowsableGroupSelected); } }

		public override bool SupportsMiniPlayer
		{
			get { return true; }
		}
		
        /// <summary>
        /// Set during OnAppearing before SetSeeAllStateAndTrim runs, because that method adds See
        /// All placeholders only when this is true.
        /// </summary>
        public bool HasProfile { get; set; }

		public bool ShowError
		{
			get { return _showError; }
			set { SetProperty(ref _showError, value); }
		}
		
		public MvxCommand SearchCommand
		{
            get { return new MvxCommand (() => ShowViewModel<SearchResultsViewModel> ()); }
		}

		public MvxCommand LinkToSpotifyAppCommand
		{
			get { return new MvxCommand (OnSpotifyLinkAppCommand);}
		}

		#endregion

		#region Methods

		public override async Task OnAppearing()
		{
			Timer.StopTimer (TimerKey.AppStartup, "startup");

			ShowError = false;

			await base.OnAppearing();

			_audiodeviceman.Initialise ();

			// The assignment sets IsBusy to whether the collection is empty. With 0 groups, IsBusy
			// becomes true and GetHomeView is used. With 5 groups, it stays false and RefreshHome
			// is tried first.
			if (IsBusy = ContentGroups.Count == 0)
			{
                Logger.Debug ("User is waiting for home view spinner - pull data from cache");

                Content = (await _viewContentStore.GetHomeView (HandleApiError));
			}
			else
			{
			    Logger.Debug ("We already have home view data - try to update latest - if not, fall back to last updated cache");

                Content = (await _viewContentStore.RefreshHome());

				// have received data from view store but it contained no items - possibly API is echoing to the client - try cache
				if(Content == null || Content.Content.Count == 0)
				{
				    Logger.Debug ("Pulling from cache as a last resort");

                    Content = (await _viewContentStore.GetHomeView (HandleApiError));
				}
			}

			IsBusy = false;

			// A null or empty result leaves the current ContentGroups untouched and only shows the
			// error state.
			if (Content != null && Content.Content.Count > 0)
			{
			    // Only the first group is checked: a non-null MyMixes list there counts as having
			    // a profile.
			    HasProfile = (Content.Content[0].MyMixes != null);

                var filteredContent = Content.Content.FilterAutoGeneratedPlaylists().ToList();

                SetSeeAllStateAndTrim(filteredContent);

				// Where Spotify is link-only, home carries the tile that opens the Spotify app.
				if (_configManager.IsSpotifyLinkOnly())
					filteredContent.Add(new SpotifyAppLinkContentGroup());

				// The link tile is appended after trimming, so it gets no See All handling, but it
				// still takes part in the merge.
				ReplaceAllChanged(filteredContent.ToArray());
			}
			else
				ShowError = true;
		}

		#endregion

		#region Implementations

		/// <summary>
		/// Ignores the error details; the screen relies on the returned content being null or empty
		/// to show the error state.
		/// </summary>
		protected override void HandleApiError(ApiErrorInfo err)
		{
		}

		#endregion

        #region Event Handling

        private void OnRadioStationSelected(RadioStationGroup radioStation)
        {
            ShowRadioDetails(radioStation);
        }

        /// <summary>
        /// Clearing the groups makes the next OnAppearing take the first-load path, with the
        /// spinner and GetHomeView.
        /// </summary>
        private void OnUserStateChanged(object sender, bool e)
        {
            ContentGroups.Clear();
        }

        private void OnPlaylistSelected(Playlist playlist)
        {
            if (playlist is PlaylistSeeAllPlaceholder)
            {
                // The placeholder carries its group's service, which is passed on as serviceId.
                ShowViewModel<AllPlaylistsViewModel>(new {serviceId = playlist.Service});
                return;
            }

            ShowPlaylistDetails (playlist);
        }

        private void OnArtistSelected(Artist artist)
        {
            if (artist is ArtistSeeAllPlaceholder)
            {
                ShowViewModel<AllArtistsViewModel>();
                return;
            }

            ShowArtistDetails (artist);
        }

		private void OnSpotifyLinkAppCommand()
		{
			_appLauncher.OpenUri ("spotify:", true);
		}

        private void OnMyMixSelected(MyMix myMix)
        {
            // A null mix also opens the full list. A real mix reaches the details view serialised
            // as JSON in the mixJson parameter.
            if (myMix is PlayMeSeeAllPlaceholder || myMix == null)
				ShowViewModel<AllPlayMeViewModel>();
			else
				ShowViewModel<PlayMeDetailsViewModel>(new { mixJson = JsonConvert.SerializeObject(myMix) });				
        }

        private void OnNavigateToAddArtistsSelected()
        {
            ShowViewModel<ArtistSelectionViewModel>();
        }

        /// <summary>
        /// Trims each group's item list and appends a See All placeholder when the user has a
        /// profile and the group asks for one. It then clears ShowSeeAllButton on every group,
        /// including types not handled in the switch.
        /// </summary>
        private void SetSeeAllStateAndTrim(System.Collections.Generic.IEnumerable<ContentGroup> contentGroups)
        {
            foreach (var group in contentGroups)
            {
                switch (group.GroupType)
                {
                    case ItemResultType.Playlist:
                        group.Playlists = ContentGroupsFilter.Trim (group, group.Playlists);

                        if (HasProfile && group.ShowSeeAllButton)
						{
							// Service is copied so that OnPlaylistSelected can open the list for
							// that service.
							group.Playlists.Add (new PlaylistSeeAllPlaceholder { Service = group.Service });
						}
                        break;

                    case ItemResultType.Artist:
                        group.Artists = ContentGroupsFilter.Trim (group,  group.Artists);
						
                        if (HasProfile && group.ShowSeeAllButton)
							group.Artists.Add (new ArtistSeeAllPlaceholder());
                        break;

                    case ItemResultType.MyMix:
                        group.MyMixes = ContentGroupsFilter.Trim (group,  group.MyMixes);

						if (HasProfile && group.ShowSeeAllButton)
							group.MyMixes.Add (new PlayMeSeeAllPlaceholder ());
                        break;
                }

                group.ShowSeeAllButton = false;
            }
        }

        private void OnBrowsableGroupSelected(BrowsableGroup group)
        {
            // Only radio station groups navigate; any other item type is logged as a warning and
            // ignored.
            switch (group.ItemType)
            {
                case ItemResultType.RadioStation:
                    ShowViewModel<RadioViewModel>();
                    break;

                default:
                    Logger.Warning(string.Format("Unsupported item type {0} in OnBrowsableGroupSelectedCommand", group.ItemType));
                    break;
            }
        }

        /// <summary>
        /// A different group count replaces the collection wholesale; for example, 4 existing
        /// groups and 5 new ones. The collection is also replaced when every existing group has an
        /// equal new group under Intersect's equality. Otherwise groups are compared pair by pair
        /// at the same position.
        /// </summary>
        private void ReplaceAllChanged (ContentGroup[] filteredContent)
        {
			// Check to see if the number of groups changed - i.e. LikedSong
			if (filteredContent.Length != ContentGroups.Count || filteredContent.Intersect(ContentGroups).Count() == ContentGroups.Count)
			{
				ContentGroups.ReplaceWith(filteredContent);
				return;
			}

			// Otherwise, the didn't change but content may have
			for(var i = 0; i < ContentGroups.Count; i++)
			{
				var existingGroup = ContentGroups[i];
				var replacementGroup = filteredContent[i];

				// Pairs whose type or name differ, and the Spotify link tile, are skipped and left
				// as they were.
				if (replacementGroup.GroupType != existingGroup.GroupType || 
					replacementGroup.GroupName != existingGroup.GroupName ||
					existingGroup is SpotifyAppLinkContentGroup)
					continue;

				// Equals decides whether the items changed; equal groups keep their existing
				// object untouched.
				if (existingGroup.Equals (replacementGroup))
					continue;

				Logger.Debug (String.Format ("Home view content group '{0}' ({1}) has changed items", existingGroup.GroupName, existingGroup.GroupType));

				// The position is looked up again so the same object can be written back into that
				// slot, which makes the collection signal a change there.
				var oldIndex = ContentGroups.IndexOf (existingGroup);

				switch (existingGroup.GroupType)
				{
					// The new item list is moved onto the existing group object, and the property
					// change is raised on the main thread for views bound to that list.
					case ItemResultType.MyMix:
						existingGroup.MyMixes = replacementGroup.MyMixes;
						InvokeOnMainThread(() => existingGroup.RaisePropertyChanged("MyMixes"));
						break;

					case ItemResultType.Artist:
						existingGroup.Artists = replacementGroup.Artists;
						InvokeOnMainThread(() => existingGroup.RaisePropertyChanged("Artists"));
						break;

					case ItemResultType.Playlist:
						existingGroup.Playlists = replacementGroup.Playlists;
						InvokeOnMainThread(() => existingGroup.RaisePropertyChanged("Playlists"));
						break;

					case ItemResultType.RadioStation:
						existingGroup.RadioStations = replacementGroup.RadioStations;
						InvokeOnMainThread(() => existingGroup.RaisePropertyChanged("RadioStations"));
						break;

					case ItemResultType.Browse:
						existingGroup.BrowsableGroups = replacementGroup.BrowsableGroups;
						InvokeOnMainThread(() => existingGroup.RaisePropertyChanged("BrowsableGroups"));
						break;

					// A changed group of any other type ends the whole merge, leaving later groups
					// unchecked.
					default:
						return;
				}

				// IndexOf returns -1 when the group is not found, so the slot is only replaced for
				// a real position.
				if (oldIndex >= 0)
					InvokeOnMainThread(() => ContentGroups.ReplaceRange(new System.Collections.Generic.List<ContentGroup> { existingGroup }, oldIndex, 1));
			}
		}

        #endregion
    }
}
