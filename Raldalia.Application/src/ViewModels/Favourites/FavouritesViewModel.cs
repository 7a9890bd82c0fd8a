/*
 * Drives the favourites screen in one of two modes, chosen by whether Init received a category.
 * With no category, it lists the categories that the content filters allow. With a category, it
 * fetches the user's taste profile through the API and shows that category's liked items.
 * Selecting a category opens a new instance of this view model, with the category and any persona
 * passed as JSON. Liking or unliking an item flips its flag at once, sends an add or delete
 * request on a background thread, and sets the force flag so the next load asks for a fresh
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.ApplicationHelpers.Threading;
using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.Strings;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.Personalisation;
using Teltetec.Core.Domain.TasteProfile.Api;
using Teltetec.Core.Domain.TasteProfile.Model;
using Newtonsoft.Json;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.Account.Model;

namespace Raldalia.Application.ViewModels.Favourites
{
    public class FavouritesViewModel : ViewModelBase
    {
        private readonly IBackgroundThreading _threading;
        private readonly IServiceAccounts _serviceAccounts;
        private readonly IContentSearch _contentSearch;
        private readonly IApi _api;
        private readonly IPlayabilityService _playabilityService;
        /// <summary>
        /// Filled only when the Playlists category loads, and null before then. GetServiceFromId
        /// reads it to turn a playlist's service id into a name.
        /// </summary>
        private List<ServiceAccount> _accounts;

        /// <summary>
        /// Null on the top-level screen and set only by Init. It drives IsTopLevel, the title, the
        /// empty-state text and which list LoadItems shows.
        /// </summary>
        private Category _category;

        public MvxObservableCollection<Category> Categories { get; } = new MvxObservableCollection<Category>();
        public MvxObservableCollection<LikeableItem> Items { get; } = new MvxObservableCollection<LikeableItem>();
        /// <summary>
        /// Kept between appearances. LoadItems fetches it again only when it is null or _force is
        /// set.
        /// </summary>
        private UserTasteProfile _tasteProfile;
        private bool _isEmpty;
        /// <summary>
        /// Set by Init for a new category screen, by the like toggles and before opening artist
        /// selection. It is copied into the request's ForceUpdate and cleared after each fetch.
        /// </summary>
        private bool _force;
        /// <summary>
        /// Null unless Init got persona JSON. Its ProfileUserId is sent with every profile request,
        /// and the persona is passed on to screens opened from here.
        /// </summary>
        private Persona _persona;

        public FavouritesViewModel(IBackgroundThreading threading, IServiceAccounts serviceAccounts, IContentSearch contentFilter, IApi api, IPlayabilityService playability)
        {
            _threading = threading;
            _serviceAccounts = serviceAccounts;
            _contentSearch = contentFilter;
            _api = api;
            _playabilityService = playability;
        }

        public override bool SupportsMiniPlayer => true;
        public bool IsTopLevel => _category == null;
        public Category.CategoryType? CategoryType => _category?.Type;
        /// <summary>
        /// OnAppearing raises a change for this on every appearance, because the category is only
        /// known after Init.
        /// </summary>
        public bool ShowAddArtistButton => CategoryType == Category.CategoryType.Artists;

        private MvxCommand<Category> _categorySelectedCommand;
        public MvxCommand<Category> CategorySelectedCommand
        {
            get
            {
                // Built on first read and then reused, so every binding sees the same command
                // instance; the other commands below follow the same pattern.
                return _categorySelectedCommand ?? (_categorySelectedCommand = new MvxCommand<Category>(OnCategorySelectedCommand));
            }
        }

        private MvxCommand<LikeableItem> _toggleLikeItemCommand;
        public MvxCommand<LikeableItem> ToggleLikeItemCommand
        {
            get
            {
                return _toggleLikeItemCommand ?? (_toggleLikeItemCommand = new MvxCommand<LikeableItem>(OnToggleLikeItemCommand));
            }
        }

        private MvxCommand<LikeableItem> _itemSelectedCommand;
        public MvxCommand<LikeableItem> ItemSelectedCommand
        {
            get
            {
                return _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<LikeableItem>(OnItemSelectedCommand));
            }
        }

        private MvxAsyncCommand _navigateToArtistSelectionCommand;
        public MvxAsyncCommand NavigateToArtistSelectionCommand
        {
            get
            {
                return _navigateToArtistSelectionCommand ?? (_navigateToArtistSelectionCommand = new MvxAsyncCommand(OnNavigateToArtistSelected));
            }
        }

        public bool IsEmpty
        {
            get { return _isEmpty; }
            set { SetProperty(ref _isEmpty, value); }
        }

        public string EmptyStateTitle { get; private set; }

        public string EmptyStateSubTitle { get; private set; }

        /// <summary>
        /// A null or empty category JSON leaves the instance in top-level mode. With a category,
        /// the empty-state text is set at once, and _force makes the first load send ForceUpdate.
        /// </summary>
        public void Init(string categoryJson, string personaJson = null)
        {
            if (!string.IsNullOrEmpty(categoryJson))
            {
                _category = JsonConvert.DeserializeObject<Category>(categoryJson);
                PopulateEmptyState();

                _force = true;
            }

            if (personaJson != null)
            {
                _persona = JsonConvert.DeserializeObject<Persona>(personaJson);
            }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            RaisePropertyChanged(() => ShowAddArtistButton);

            if (_category != null)
            {
                ViewTitle = _category.Name;
                await LoadItems();
            }
            else
            {
                // The category list has no empty state, so any flag left over from an earlier load
                // is cleared.
                IsEmpty = false;

                ViewTitle = Translation.favourites_profile_title;

                var categories = new List<Category>();

                // Artists is gated only by territory, while the other four categories appear only
                // when a matching filter exists. For example, with filters for Track and Radio
                // only, outside a radio-only territory, the list is Artists, Tracks, Radio
                // stations.
                if (!IsRadioOnlyTerritory)
                {
                    categories.Add(new Category(Category.CategoryType.Artists, Translation.general_artists));
                }

                AddCategoryIfSupported(categories, Category.CategoryType.Playlists, ItemResultType.Playlist, Translation.general_playlists);
                AddCategoryIfSupported(categories, Category.CategoryType.Albums, ItemResultType.Album, Translation.general_albums);
                AddCategoryIfSupported(categories, Category.CategoryType.Tracks, ItemResultType.Track, Translation.general_tracks);
                AddCategoryIfSupported(categories, Category.CategoryType.RadioStations, ItemResultType.Radio, Translation.general_radiostations);

                // The whole list is replaced on each appearance, so repeated visits add no
                // duplicates.
                Categories.ReplaceWith(categories);
            }
        }

        /// <summary>
        /// Adds the category when at least one content search filter has the given result type. The
        /// order of the calls sets the display order.
        /// </summary>
        private void AddCategoryIfSupported(List<Category> categories, Category.CategoryType categoryType, ItemResultType resultType, string translation)
        {
            if (_contentSearch.Filters.Any(x => x.Filter.ResultType == resultType))
            {
                categories.Add(new Category(categoryType, translation));
            }
        }

        private async Task LoadItems()
        {
            if (_tasteProfile == null || _force)
            {
                IsBusy = true;

                // Whatever this returns replaces the cached profile. The null-conditional checks
                // below let a null profile through without touching Items.
                _tasteProfile = await _api.MakeRequest<GetTasteProfileApiRequest, UserTasteProfile, ApiErrorInfo>(SetupGetTasteProfileRequest, HandleApiError);

                // _force is cleared only after the await, because SetupGetTasteProfileRequest
                // reads it while the request is being built.
                _force = false;
                IsBusy = false;
            }

            // Each case replaces Items with the profile's list for this category and marks every
            // entry as liked. A missing list leaves Items as it was, and IsEmpty then reflects
            // those earlier contents.
            switch (_category.Type)
            {
                case Category.CategoryType.Genres:
                    if (_tasteProfile?.AffinityGenres != null)
                    {
                        Items.ReplaceWith(_tasteProfile.AffinityGenres.Select(i => LikeableItem.FromGenre(i, true)));
                    }
                    break;
                case Category.CategoryType.Artists:
                    if (_tasteProfile?.LikedArtists != null)
                    {
                        Items.ReplaceWith(_tasteProfile.LikedArtists.Select(i => LikeableItem.FromArtist(i, true)));
                    }
                    break;
                case Category.CategoryType.Playlists:
                    if (_tasteProfile?.LikedPlaylists != null)
                    {
                        // Loaded before the items are built, because the playlist mapping calls
                        // GetServiceFromId for each playlist.
                        _accounts = await _serviceAccounts.GetServices();
                        Items.ReplaceWith(_tasteProfile.LikedPlaylists.Select(i => LikeableItem.FromPlaylist(i, true, GetServiceFromId)));
                    }
                    break;
                case Category.CategoryType.Albums:
                    if (_tasteProfile?.LikedAlbums != null)
                    {
                        Items.ReplaceWith(_tasteProfile.LikedAlbums.Select(i => LikeableItem.FromAlbum(i, true)));
                    }
                    break;
                case Category.CategoryType.Tracks:
                    if (_tasteProfile?.LikedTracks != null)
                    {
                        Items.ReplaceWith(_tasteProfile.LikedTracks.Select(i => LikeableItem.FromTrack(i, true)));
                    }
                    break;
                case Category.CategoryType.RadioStations:
                    if (_tasteProfile?.LikedRadio != null)
                    {
                        Items.ReplaceWith(_tasteProfile.LikedRadio.Select(i => LikeableItem.FromRadioStation(i, true)));
                    }
                    break;
            }

            // For example, a profile with three liked albums on the Albums screen gives three
            // items and IsEmpty false; an empty liked list gives zero items and shows the empty
            // state.
            IsEmpty = (Items.Count == 0);
        }

        private string GetServiceFromId(string serviceId)
        {
            // Returns null when the accounts are not loaded or no account has a matching service
            // id.
            return _accounts?.FirstOrDefault(x => x.ServiceId == serviceId)?.Name;
        }

        /// <summary>
        /// The category goes through navigation as JSON, which Init deserialises in the new
        /// instance. When a persona is set it is passed on too, so category screens opened here
        /// read the same profile.
        /// </summary>
        private void OnCategorySelectedCommand(Category category)
        {
            if (_persona == null)
            {
                ShowViewModel<FavouritesViewModel>(new { categoryJson = JsonConvert.SerializeObject(category) });
            }
            else
            {
                ShowViewModel<FavouritesViewModel>(new { categoryJson = JsonConvert.SerializeObject(category), personaJson = JsonConvert.SerializeObject(_persona) });
            }
        }

        /// <summary>
        /// Returns an already completed task, since it only starts navigation and waits for
        /// nothing. A persona is passed as profileJson, with isCreatingProfile false.
        /// </summary>
        private Task OnNavigateToArtistSelected()
        {
            // We may have navigated back from that viewmodel so force a reload
            _force = true;

            if (_persona == null)
            {
                ShowViewModel<ArtistSelectionViewModel>();
            }
            else
            {
                ShowViewModel<ArtistSelectionViewModel>(new { profileJson = JsonConvert.SerializeObject(_persona), isCreatingProfile = false });
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Chooses by the item's current flag, so each tap reverses the last state.
        /// </summary>
        private void OnToggleLikeItemCommand(LikeableItem item)
        {
            if (item.IsLiked)
            {
                UnlikeItem(item);
            }
            else
            {
                LikeItem(item);
            }
        }

        /// <summary>
        /// The flag changes before the request is sent, so the list updates at once. The request
        /// runs in the background, and its exceptions are logged rather than returned here.
        /// Categories with no case, such as Genres, change only the local flag.
        /// </summary>
        private void UnlikeItem(LikeableItem item)
        {
            _force = true;

            item.IsLiked = false;

            switch (item.Category)
            {
                case Category.CategoryType.Artists:
                    _threading.ToBackground(() => Delete(item.Item as Artist).AndLogExceptions());
                    break;

                case Category.CategoryType.Playlists:
                case Category.CategoryType.Albums:
                case Category.CategoryType.Tracks:
                case Category.CategoryType.RadioStations:
                    _threading.ToBackground(() => Delete(item.Item as ServiceContent).AndLogExceptions());
                    break;
            }
        }

        /// <summary>
        /// Works like UnlikeItem: the flag changes first, then a background add request runs with
        /// its exceptions logged. _force makes the next LoadItems ask for a fresh profile.
        /// </summary>
        private void LikeItem(LikeableItem item)
        {
            _force = true;

            item.IsLiked = true;

            switch (item.Category)
            {
                case Category.CategoryType.Artists:
                    _threading.ToBackground(() => Add(item.Item as Artist).AndLogExceptions());
                    break;

                case Category.CategoryType.Playlists:
                case Category.CategoryType.Albums:
                case Category.CategoryType.Tracks:
                case Category.CategoryType.RadioStations:
                    _threading.ToBackground(() => Add(item.Item as ServiceContent).AndLogExceptions());
                    break;
            }
        }

        /// <summary>
        /// Artists, albums and radio stations open detail screens, and tracks start playback.
        /// Playlists branch on their service name, and any other category does nothing.
        /// </summary>
        private void OnItemSelectedCommand(LikeableItem item)
        {
            switch (item.Category)
            {
                case Category.CategoryType.Artists:
                    ShowArtistDetails(item.Item as Artist);
                    break;
                case Category.CategoryType.Playlists:
                    var playlist = item.Item as Playlist;
                    // A playlist whose service name, in lower case, equals this value is opened
                    // with the radio details screen instead of the playlist one.
                    if (playlist.Service.ToLower() == "ximalaya")
                    {
                        ShowRadioDetails(playlist);
                    }
                    else
                    {
                        ShowPlaylistDetails(playlist);
                    }
                    break;
                case Category.CategoryType.Albums:
                    ShowAlbumDetails(item.Item as ServiceContent);
                    break;
                case Category.CategoryType.RadioStations:
                    ShowRadioDetails(item.Item as ServiceContent);
                    break;
                case Category.CategoryType.Tracks:
                    PlayTrack(item.Item as Track);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs as async void from the item command, so nothing awaits it. Playback starts only
        /// when the check reports Ok or multiple audio devices, and the service account from the
        /// check is passed on to Play.
        /// </summary>
        private async void PlayTrack(Track track)
        {
            var result = await _playabilityService.CanPlay(track);
            if (result.Outcome == PlayabilityResult.ResultOutcome.MultipleAudioDevices ||
                result.Outcome == PlayabilityResult.ResultOutcome.Ok)
            {
                result = await _playabilityService.Play(track, serviceAccount: result.ServiceAccount);
            }
        }

        /// <summary>
        /// MakeRequest calls this to fill the request before sending it. A null persona sends a
        /// null profile user id.
        /// </summary>
        private void SetupGetTasteProfileRequest(GetTasteProfileApiRequest req)
        {
            req.ForceUpdate = _force;
            req.UserProfileId = _persona?.ProfileUserId;
        }

        /// <summary>
        /// Called only from Init, once the category is known. Categories with no case leave both
        /// titles null.
        /// </summary>
        private void PopulateEmptyState()
        {
            switch (_category.Type)
            {
                case Category.CategoryType.Genres:
                    EmptyStateTitle = Translation.favourites_empty_genres_title;
                    EmptyStateSubTitle = Translation.favourites_empty_genres_subtitle;
                    break;
                case Category.CategoryType.Artists:
                    EmptyStateTitle = Translation.favourites_empty_artists_title;
                    EmptyStateSubTitle = Translation.favourites_empty_artists_subtitle;
                    break;
                case Category.CategoryType.Playlists:
                    EmptyStateTitle = Translation.favourites_empty_playlists_title;
                    EmptyStateSubTitle = Translation.favourites_empty_playlists_subtitle;
                    break;
                case Category.CategoryType.Albums:
                    EmptyStateTitle = Translation.favourites_empty_albums_title;
                    EmptyStateSubTitle = Translation.favourites_empty_albums_subtitle;
                    break;
                case Category.CategoryType.Tracks:
                    EmptyStateTitle = Translation.favourites_empty_tracks_title;
                    EmptyStateSubTitle = Translation.favourites_empty_tracks_subtitle;
                    break;
                case Category.CategoryType.RadioStations:
                    EmptyStateTitle = Translation.favourites_empty_radio_title;
                    EmptyStateSubTitle = Translation.favourites_empty_radio_subtitle;
                    break;
           }
        }

        /// <summary>
        /// Sends a single artist in the liked-artists list of an add request, for the persona's
        /// profile when one is set.
        /// </summary>
        private async Task Add(Artist artist)
        {
            await _api.MakeRequest<AddTasteProfileItemsApiRequest, bool>(req =>
            {
                req.LikedArtists = new List<TasteProfileItem>
                {
                    ProfileCategoryItem.FromArtist(artist)
                };
                req.UserProfileId = _persona?.ProfileUserId;
            });
        }

        /// <summary>
        /// Service content goes in LikedServiceContent, one field for playlists, albums, tracks and
        /// radio stations alike.
        /// </summary>
        private async Task Add(ServiceContent content)
        {
            await _api.MakeRequest<AddTasteProfileItemsApiRequest, bool>(req =>
            {
                req.LikedServiceContent = new List<TasteProfileItem>
                {
                    ProfileCategoryItem.FromServiceContent(content)
                };

                req.UserProfileId = _persona?.ProfileUserId;
            });
        }

        /// <summary>
        /// An artist is deleted by its id and the type string "artist", not by sending the whole
        /// object.
        /// </summary>
        private async Task Delete(Artist artist)
        {
            await _api.MakeRequest<DeleteTasteProfileItemApiRequest, bool>(req =>
            {
                req.Item = new ProfileCategoryItem
                {
                    Id = artist.Id,
                    Type = "artist",
                };
                req.UserProfileId = _persona?.ProfileUserId;
            });
        }

        /// <summary>
        /// Service content is deleted through its own request type, which carries the whole content
        /// object.
        /// </summary>
        private async Task Delete(ServiceContent content)
        {
            await _api.MakeRequest<DeleteTasteProfileServiceContentApiRequest, bool>(req =>
            {
                req.Item = content;
                req.UserProfileId = _persona?.ProfileUserId;
            });
        }
    }
}
