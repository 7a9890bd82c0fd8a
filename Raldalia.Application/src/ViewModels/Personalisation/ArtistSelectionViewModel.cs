/*
 * Lets the user pick liked artists for a persona and saves them to the taste profile. OnAppearing
 * loads the profile's saved genres and fills RecommendedArtists with shuffled genre-based items,
 * or with top artists when there are no genres. Tapping an item toggles it in SelectedArtists, and
 * each change may fetch artists similar to the newest pick and insert up to four right after it.
 * Typed text runs a cancellable artist search, and choosing a result adds it to both lists.
 * Finishing posts the liked artists, then either opens persona naming or closes, while backing out
 * of a new profile excludes it and requests its deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltetec.Core;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api;
using Teltetec.Core.Domain.TasteProfile.Api;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Application.ViewModels.Personas;
using Raldalia.Core.Domain.Personalisation.Model;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Raldalia.Core.Domain.Strings;
using System.Threading;
using System.Threading.Tasks;

namespace Raldalia.Application.ViewModels.Personalisation
{
    /// <summary>
    /// The profile identity comes only from Init(profileJson, ...), so that call needs to happen
    /// before OnAppearing for genre loading and API requests to carry a profile id.
    /// </summary>
    public class ArtistSelectionViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private readonly ITasty _tasty;
        /// <summary>
        /// Read once per appearance with the profile id; its result decides between genre-based and
        /// top-artist recommendations.
        /// </summary>
        private readonly ISelectedGenresRepository _genreCache;
        private readonly IDialog _dialog;
        /// <summary>
        /// Receives the id of a profile being abandoned during creation, before its delete request
        /// is sent.
        /// </summary>
        private readonly IPersonaExclusionZone _personaExclusion;

        /// <summary>
        /// Null when Init received no JSON; requests then pass a null profile id.
        /// </summary>
        private Persona _profile;
        private MvxCommand<ProfileCategoryItem> _itemSelectedCommand;
        private MvxCommand<SearchResult> _searchResultSelectedCommand;
        private MvxCommand _navigateToGenresCommand;
        private MvxAsyncCommand _finishedCommand;
        private MvxAsyncCommand<string> _searchTextUpdated;
        /// <summary>
        /// Cancels the previous search when new text arrives; it is reset to null once a search
        /// completes.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private bool _canContinue;
        /// <summary>
        /// The genre list from the last appearance; an equal list on the next appearance skips
        /// reloading recommendations.
        /// </summary>
        private List<ProfileCategory> _selectedGenres;
        private string _searchPlaceholderText;
        /// <summary>
        /// Used only for the similar-artists request, so a newer selection cancels the older
        /// lookup.
        /// </summary>
        private CancellationTokenSource _cancellationSource;
        /// <summary>
        /// Holds the placeholder while the search field is focused; null means there is nothing to
        /// restore.
        /// </summary>
        private string _placeholderRestoreText;
        private bool _searchFieldFocused;
        private bool _isCreatingProfile;
        private string _searchText;
        /// <summary>
        /// Id of the artist whose similar artists were last requested, so reselecting the same
        /// newest artist does not request again.
        /// </summary>
        private string _lastArtistSuggestionsId;
        private string _helpText;

        /// <summary>
        /// Newest picks are inserted at index 0, so the first entry with an id is the most recent
        /// choice.
        /// </summary>
        public MvxObservableCollection<ProfileCategoryItem> SelectedArtists { get; set; } = new MvxObservableCollection<ProfileCategoryItem>();
        public MvxObservableCollection<ProfileCategoryItem> RecommendedArtists { get; set; } = new MvxObservableCollection<ProfileCategoryItem>();
        public MvxObservableCollection<SearchResult> SearchResults { get; } = new MvxObservableCollection<SearchResult>();

        public ArtistSelectionViewModel(IApi api, ITasty tasty, ISelectedGenresRepository genreCache, IDialog dialog, IPersonaExclusionZone personaExclusion)
        {
            _api = api;
            _tasty = tasty;
            _genreCache = genreCache;
            _dialog = dialog;
            _personaExclusion = personaExclusion;
        }

        public event EventHandler SearchResultSelected;

        /// <summary>
        /// Commands are created lazily on first access and then reused.
        /// </summary>
        public MvxCommand<ProfileCategoryItem> ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<ProfileCategoryItem>(OnItemSelected));
        public MvxCommand<SearchResult> SearchResultSelectedCommand => _searchResultSelectedCommand ?? (_searchResultSelectedCommand = new MvxCommand<SearchResult>(OnSearchResultSelected));
        public MvxCommand NavigateToGenresCommand => _navigateToGenresCommand ?? (_navigateToGenresCommand = new MvxCommand(() =>
        {
            ShowViewModel<GenreSelectionViewModel>(new { userProfileId = _profile?.ProfileUserId });
        }));
        public MvxAsyncCommand FinishedCommand => _finishedCommand ?? (_finishedCommand = new MvxAsyncCommand(OnFinished));
        /// <summary>
        /// The third argument allows concurrent executions, so a new keystroke can start a search
        /// while the old one runs; Search cancels the older token.
        /// </summary>
        public MvxAsyncCommand<string> SearchTextUpdatedCommand => _searchTextUpdated ?? (_searchTextUpdated = new MvxAsyncCommand<string>(OnSearchTextUpdated, null, true));

        public bool CanContinue
        {
            get => _canContinue;
            set => SetProperty(ref _canContinue, value);
        }
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        public string SearchPlaceholderText
        {
            get => _searchPlaceholderText;
            set => SetProperty(ref _searchPlaceholderText, value);
        }
        public string HelpText
        {
            get => _helpText;
            set => SetProperty(ref _helpText, value);
        }
        /// <summary>
        /// Focusing blanks the placeholder and stores it. Unfocusing restores it once. For example,
        /// "Try X" is saved on focus and put back on blur, then the saved copy is cleared.
        /// </summary>
        public bool SearchFieldFocus
        {
            get => _searchFieldFocused;
            set
            {
                if (value)
                {
                    _placeholderRestoreText = SearchPlaceholderText;
                    SearchPlaceholderText = string.Empty;
                }
                else if (_placeholderRestoreText != null)
                {
                    SearchPlaceholderText = _placeholderRestoreText;
                    _placeholderRestoreText = null;
                }
                SetProperty(ref _searchFieldFocused, value);
            }
        }

        public void Init()
        { }

        /// <summary>
        /// Sets whether this screen is part of profile creation, which changes what finishing and
        /// backing out do.
        /// </summary>
        public void Init(string profileJson, bool isCreatingProfile)
        {
            _isCreatingProfile = isCreatingProfile;
            if (profileJson != null)
            {
                _profile = JsonConvert.DeserializeObject<Persona>(profileJson);
            }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            UpdateHelpText();

            // The cache is keyed by the profile id, which may be null.
            var genres = await _genreCache.Load(_profile?.ProfileUserId);
            // SequenceEqual compares elements in order, so an unchanged list returns early without
            // setting IsBusy or rebuilding the lists.
            if (_selectedGenres != null && genres.SequenceEqual(_selectedGenres))
            {
                Logger.Debug("No changes made to selected genres, not updating suggestions");
                return;
            }
            IsBusy = true;

            _selectedGenres = genres;

            var results = new List<ProfileCategoryItem>();
            // With genres, the request is built by SetRequestParams. Without genres, the request
            // falls back to top artists.
            if (_selectedGenres != null && _selectedGenres.Any())
            {
                // A null API response is treated as no recommendations.
                results = await _api.MakeRequest<GetCategoryItemsApiRequest, List<ProfileCategoryItem>>(SetRequestParams) ?? new List<ProfileCategoryItem>();
                // Items already selected are swapped for the existing SelectedArtists instances,
                // so their selected state shows in the new recommendations.
                results = results.Select(r => SelectedArtists.FirstOrDefault(s => s.Id != null && s.Id == r.Id) ?? r).ToList();
                // Shuffle reorders the list in place before it replaces the collection.
                RecommendedArtists.ReplaceWith(Shuffle(results));
            }
            else
            {
                var artists = await _api.MakeRequest<TopArtistsApiRequest, List<Artist>>(req =>
                {
                    req.ItemsPerPage = 60;
                }) ?? new List<Artist>();
                // Each top artist is reused from SelectedArtists when its id matches; otherwise it
                // is converted into a new category item.
                foreach (var a in artists)
                {
                    results.Add(SelectedArtists.FirstOrDefault(s => s.Id != null && s.Id == a.Id) ?? ProfileCategoryItem.FromArtist(a));
                }
                RecommendedArtists.ReplaceWith(results);
            }

            UpdateSearchPlaceholderText();
            IsBusy = false;
        }
        /// <summary>
        /// Fisher–Yates shuffle done in place; the same list is returned. For three items, n=2
        /// swaps index 2 with a random index 0–2, then n=1 swaps index 1 with index 0 or 1.
        /// </summary>
        private static IList<T> Shuffle<T>(IList<T> list)
        {
            var rng = new Random();
            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = rng.Next(n + 1);
                var value = list[k];

                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }

        /// <summary>
        /// Returns true so the platform treats back as handled, and queues OnClose on the main
        /// thread instead of closing immediately.
        /// </summary>
        public override bool OnBack()
        {

            Task.Run(() =>
            {
                InvokeOnMainThread(() => OnClose());
            });

            return true;
        }

        protected override async void OnClose()
        {
            // A true result from the confirmation keeps the user on this screen.
            if (await ShowBackoutMessage())
            {
                return;
            }

            // Only a profile created in this flow is excluded and deleted; editing an existing
            // profile just closes.
            if (_profile != null && _isCreatingProfile)
            {
                // The id is excluded before the delete request starts, and the delete runs in the
                // background with exceptions logged.
                _personaExclusion.Add(_profile.ProfileUserId);
                Task.Run(async () =>
                {
                    await _api.MakeRequest<DeleteUserProfileApiRequest, bool>(req =>
                    {
                        req.ProfileId = _profile?.ProfileUserId;
                    });
                }).AndLogExceptions();
            }
            Close(this);
        }

        private async Task<bool> ShowBackoutMessage()
        {
            return await _dialog.Confirm(Translation.artist_selection_backout_msgtitle,
                                         Translation.artist_selection_backout_msgbody,
                                         Translation.artist_selection_backout_stay,
                                         Translation.artist_selection_backout_cancel);
        }
        /// <summary>
        /// Refreshes CanContinue and the help text, marks the newest pick as selected in the
        /// recommendations, then loads similar artists for that pick.
        /// </summary>
        private async Task OnSelectedArtistsChanged()
        {
            CanContinue = SelectedArtists.Count > 0;

            UpdateHelpText();

            var artistId = SelectedArtists.FirstOrDefault(a => a.Id != null)?.Id;
            var selectedItem = RecommendedArtists.FirstOrDefault(x => x.Id == artistId);
            if (selectedItem != null)
            {
                selectedItem.IsSelected = true;
            }

            // Nothing is fetched when the list is empty or when the newest artist already had its
            // suggestions requested.
            if (SelectedArtists.Count == 0 || _lastArtistSuggestionsId == artistId)
            {
                return;
            }

            _cancellationSource?.Cancel();
            _cancellationSource = new CancellationTokenSource();

            try
            {
                // The id is recorded before the request, so a cancelled lookup still counts as
                // done for that artist.
                _lastArtistSuggestionsId = artistId;
                var similarArtistsResult = await _api.MakeRequest<ArtistApiRequest, Artist>(req =>
                     {
                         req.ArtistID = artistId;
                     }, _cancellationSource.Token);

                if (similarArtistsResult.SimilarArtists != null && similarArtistsResult.SimilarArtists.Count > 0)
                {
                    // Similar artists already selected or already recommended are dropped, and at
                    // most four are kept.
                    var artistsToDisplay = similarArtistsResult.SimilarArtists.Where(s => !SelectedArtists.Any(x => x.Id == s.Id) && !RecommendedArtists.Any(x => x.Id == s.Id)).Take(4).ToList();
                    List<ProfileCategoryItem> profileArtists = new List<ProfileCategoryItem>();
                    foreach (var a in artistsToDisplay)
                    {
                        profileArtists.Add(ProfileCategoryItem.FromArtist(a));
                    }
                    // Pre-increment places the new items directly after the selected one, in
                    // order. For example, with the pick at index 5, four suggestions land at 6, 7,
                    // 8 and 9.
                    var selectedArtistIndex = RecommendedArtists.IndexOf(selectedItem);
                    for (var i = 0; i < profileArtists.Count; i++)
                    {
                        RecommendedArtists.Insert(++selectedArtistIndex, profileArtists[i]);
                    }
                    UpdateSearchPlaceholderText();
                }
            }
            catch (OperationCanceledException)
            {
                Logger.Debug("Artist recommendations request cancelled");
            }
        }

        /// <summary>
        /// Picks one random recommended artist's name for the search hint. The hint is left
        /// unchanged when the list is empty.
        /// </summary>
        private void UpdateSearchPlaceholderText()
        {
            if (RecommendedArtists?.Count > 0)
            {
                var randomRecommendedArtist = RecommendedArtists[new Random().Next(0, RecommendedArtists.Count)];
                SearchPlaceholderText = string.Format(Translation.artist_selection_search_placeholder, randomRecommendedArtist.Name);
            }
        }

        /// <summary>
        /// The liked artists are posted before navigating. The boolean result is not checked.
        /// </summary>
        private async Task OnFinished()
        {
            await _api.MakeRequest<AddTasteProfileItemsApiRequest, bool>(req =>
                {
                    SetupAddArtistsRequest(req);
                });
            if (_isCreatingProfile)
            {
                ShowViewModel<NamePersonaViewModel>(new { profileJson = JsonConvert.SerializeObject(_profile) });
            }
            else
            {
                Close(this);
            }
        }

        private void SetupAddArtistsRequest(AddTasteProfileItemsApiRequest req)
        {
            // Items without an id are left out of the request.
            req.LikedArtists = SelectedArtists.Where(x => x.Id != null);
            req.UserProfileId = _profile?.ProfileUserId;
        }

        private void UpdateHelpText()
        {
            // Chooses a different translated hint depending on whether no artists or some artists
            // are selected so far.
            HelpText = SelectedArtists.Count == 0 ? Translation.artist_selection_find_minimum_artists : Translation.artist_selection_find_more_artists;
        }
        /// <summary>
        /// A null or false IsSelected counts as unselected and adds the item at the front. Removal
        /// happens only when the item instance is in SelectedArtists.
        /// </summary>
        private void OnItemSelected(ProfileCategoryItem item)
        {
            if (item.IsSelected == null || item.IsSelected == false)
            {
                SelectedArtists.Insert(0, item);
                item.IsSelected = true;
                Logger.Debug($"{item.Name} selected");
            }
            else
            {
                if (SelectedArtists.Contains(item))
                {
                    item.IsSelected = false;
                    SelectedArtists.Remove(item);
                    Logger.Debug($"{item.Name} removed");
                }
            }
            OnSelectedArtistsChanged();
        }

        /// <summary>
        /// Splits a budget of 60 items across the genres using integer division, which needs at
        /// least one genre. For example, 3 genres give 20 each and 7 give 8. A null genres key
        /// becomes "pop".
        /// </summary>
        private void SetRequestParams(GetCategoryItemsApiRequest req)
        {
            var ids = _selectedGenres.Select(x => x.Id).ToList();
            var encSlug = GetCategoryItemsApiRequest.BuildGenresKey(ids);
            req.GenresKey = encSlug ?? "pop";
            req.ItemsPerPage = 60 / ids.Count;
            req.UserProfileId = _profile?.ProfileUserId;
        }

        /// <summary>
        /// Only the first result group's items are shown. A null or empty result leaves the
        /// previous results in place.
        /// </summary>
        private async Task OnSearchTextUpdated(string searchText)
        {
            var results = await Search(searchText);

            if ((results?.Count ?? 0) > 0)
            {
                Dispatcher.RequestMainThreadAction(() =>
                {
                    SearchResults.ReplaceWith(results.FirstOrDefault().Items);
                });
            }
        }

        private async Task<List<SearchResultGroup>> Search(string searchText)
        {
            // Any in-flight search is cancelled before the new text is handled, including empty
            // text.
            _tokenSource?.Cancel();

            // Empty text clears SearchText and the results on the main thread and returns null, so
            // no request is made.
            if (string.IsNullOrEmpty(searchText))
            {
                IsBusy = false;
                SearchText = null;
                Dispatcher.RequestMainThreadAction(() =>
                {
                    SearchResults.Clear();
                });

                return null;
            }

            _tokenSource = new CancellationTokenSource();

            try
            {
                IsBusy = true;
                var results = await _api.MakeRequest<SearchApiRequest, List<SearchResultGroup>>(req =>
                {
                    req.SearchText = searchText;
                    req.SearchType = new SearchResultGroup { ResultType = ItemResultType.Artist };
                }, _tokenSource.Token);
                IsBusy = false;
                // Clearing the source after success means a later Cancel call has nothing left to
                // cancel.
                _tokenSource = null;
                return results;
            }
            catch (OperationCanceledException)
            {
                Logger.Debug($"Search request cancelled ({searchText})");
            }
            return null;
        }

        /// <summary>
        /// Cancels any pending search, clears the search state and raises SearchResultSelected
        /// before adding the artist.
        /// </summary>
        private void OnSearchResultSelected(SearchResult searchResult)
        {
            _tokenSource?.Cancel();
            IsBusy = false;
            SearchText = null;
            Dispatcher.RequestMainThreadAction(() =>
            {
                SearchResults.Clear();
            });
            SearchResultSelected?.Invoke(this, EventArgs.Empty);

            // The new item starts as selected, and the same instance is added to both lists.
            var item = new ProfileCategoryItem
            {
                Id = searchResult.Id,
                Name = searchResult.Name,
                ImageUrl = searchResult.Images,
                IsSelected = true,
                Type = searchResult.Type
            };
            // Ids are compared so an artist already present in a list is not added twice.
            if (!SelectedArtists.Any(a => a.Id == searchResult.Id))
            {
                SelectedArtists.Insert(0, item);
            }
            if (!RecommendedArtists.Any(a => a.Id == searchResult.Id))
            {
                RecommendedArtists.Insert(0, item);
            }

            OnSelectedArtistsChanged();
        }
    }
}
