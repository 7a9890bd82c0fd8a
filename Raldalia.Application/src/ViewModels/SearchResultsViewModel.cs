/*
 * Drives the search screen: typed text goes to the injected content search, whose grouped results
 * the view binds to. When those results are empty, a list of recent selections loaded from a
 * repository is shown instead. Choosing a result routes by its result type, either to a details
 * view or to song playback, after a playability or service-account check where one applies. That
 * result is then added or moved to the front of the recent list, and the list is saved.
 * OnAppearing subscribes to the content search's change events and OnDisappearing removes the same
 * handlers, so the two must stay paired.
 */
using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Domain.SearchBrowse.Model;
using MvvmCross.Core.ViewModels;
using Raldalia.Application.ViewModels.Details;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Utilities;
using System.ComponentModel;
using Raldalia.Application.Services;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.CoreTypes;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Environment;
using Raldalia.Core.Domain.Strings;
using System.Collections.Specialized;
using System;

namespace Raldalia.Application.ViewModels
{
    public class SearchResultsViewModel : ViewModelBase
    {
        /// <summary>
        /// Cap on the recent list; SaveRecentSearch trims from the end once an insert pushes the
        /// count past this.
        /// </summary>
        const int MaxRecentSearches = 20;

        /// <summary>
        /// Store the recent list is loaded from and saved to as a whole list.
        /// </summary>
        readonly IRecentSearchesRepository _cache;
        readonly IPlayabilityService _playability;
        readonly IDialog _dialog;

        bool _showRecents;
        MvxCommand _selectServiceFilterCommand;
        MvxAsyncCommand<string> _searchTextUpdatedCommand;
        MvxAsyncCommand<SearchResultGroup> _seeMoreCommand;
        MvxAsyncCommand<SearchResultGroup> _loadMoreCommand;

        /// <summary>
        /// Bound list of recent selections, newest first; it is changed only on the main thread
        /// when a selection is saved.
        /// </summary>
        public MvxObservableCollection<SearchResult> RecentSearches { get; } = new MvxObservableCollection<SearchResult>();

        public SearchResultsViewModel(IContentSearch content, IRecentSearchesRepository cache, IPlayabilityService playability, IDialog dialog)
        {
            Content = content;
            _cache = cache;
            _playability = playability;
            _dialog = dialog;

            // Runs once at construction, so services that arrive later are not logged here.
            foreach (var service in this.Content.Services)
            {
                Logger.Debug("SearchResutsViewModel Content.SericeFilter:" + service.DisplayName + "--" + service.Filter.Id);
            }
        }

        public IContentSearch Content { get; }

        public MvxAsyncCommand<SearchResult> SelectedCommand
        {
            // Unlike the other commands, this one is not cached; each read builds a new command
            // instance.
            get { return new MvxAsyncCommand<SearchResult>(SearchResultSelected); }
        }

        public MvxCommand SelectServiceFilterCommand
        {
            get
            {
                return _selectServiceFilterCommand ?? (_selectServiceFilterCommand = new MvxCommand(OnSelectServiceFilterCommand));
            }
        }

        /// <summary>
        /// Runs a search for the typed text; runs may overlap, since a newer search cancels the
        /// older one in the shared content search.
        /// </summary>
        public MvxAsyncCommand<string> SearchTextUpdatedCommand
        {
            // A null canExecute leaves the command always enabled, and the third argument lets a
            // new run start while an earlier one is still awaiting.
            get { return _searchTextUpdatedCommand ?? (_searchTextUpdatedCommand = new MvxAsyncCommand<string>(OnSearchTextUpdated, null, true)); }
        }

        /// <summary>
        /// A group header tap narrows the search to that group's category.
        /// </summary>
        public MvxAsyncCommand<SearchResultGroup> SeeMoreCommand
        {
            get { return _seeMoreCommand ?? (_seeMoreCommand = new MvxAsyncCommand<SearchResultGroup>(OnSeeMore)); }
        }

        /// <summary>
        /// Loads the next page of a group's results when the list is scrolled to its end.
        /// </summary>
        public MvxAsyncCommand<SearchResultGroup> LoadMoreCommand
        {
            // Hands the group straight to the content search's own LoadMore, with no extra
            // handling here.
            get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxAsyncCommand<SearchResultGroup>(Content.LoadMore)); }
        }

        public bool HasResults
        {
            // Re-raised by RaiseHasResultsChanged on every change to the grouped results
            // collection.
            get { return Content.GroupedResults.Count > 0; }
        }

        public bool ShouldHidenFilterButton
        {
            get
            {                
                // Counts the services whose filter id is not one of the three listed ids and hides
                // the button when two or fewer remain. For example, three services with one of
                // them listed counts 2, so the button is hidden, while three unlisted services
                // count 3 and it is shown.
                return Content.Services.Where(s => (s.Filter.Id != "idaddy" && s.Filter.Id != "napster" && s.Filter.Id != "kkbox")).Count() <= 2;
            }
        }

        public bool ShowRecents
        {
            get { return _showRecents; }
            set { SetProperty(ref _showRecents, value); }
        }

        /// <summary>
        /// Called with the navigation parameter. It rebuilds the filters first, so the lookup below
        /// sees the current filter set.
        /// </summary>
        public void Init(ItemResultType initialFilter)
        {
            Content.UpdateSearchFilters(!IsRadioOnlyTerritory);

            // Takes the first filter whose result type matches. If none matches, no category is
            // selected and the search keeps its default scope.
            var filter = Content.Filters.FirstOrDefault(f => f.Filter.ResultType == initialFilter);

            if (filter != null)
            {
                Content.CategorySelected(filter);
            }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // Without the unsubscribe in OnDisappearing, each return to the screen would add
            // another handler and raise the change more than once.
            this.Content.GroupedResults.CollectionChanged += RaiseHasResultsChanged;
            // The services may still be loading; the filter button follows them when they arrive.
            ((INotifyPropertyChanged)this.Content).PropertyChanged += RaiseServicesChanged;

            // Recents are loaded only when there is nothing to show and no search is running, so
            // returning to the screen keeps existing results.
            if (this.Content.GroupedResults.Count == 0 && !this.Content.IsBusy)
            {
                await LoadRecentSearches();
            }
            // Raised once on appearing, because the services may already be loaded before the
            // PropertyChanged handler is attached.
            RaisePropertyChanged(() => this.ShouldHidenFilterButton);

        }

        public override Task OnDisappearing()
        {
            this.Content.GroupedResults.CollectionChanged -= RaiseHasResultsChanged;
            ((INotifyPropertyChanged)this.Content).PropertyChanged -= RaiseServicesChanged;
            return base.OnDisappearing();
        }

        /// <summary>
        /// Fires for any property change on the content search, not only the services, so the
        /// filter button state is simply re-evaluated each time.
        /// </summary>
        void RaiseServicesChanged(object sender, PropertyChangedEventArgs e) => RaisePropertyChanged(() => this.ShouldHidenFilterButton);

        protected override void OnClose()
        {
            base.OnClose();
            // The content search is injected, so its results are cleared here; otherwise the next
            // search screen could open on stale results.
            this.Content.GroupedResults.Clear();
        }

        async Task OnSearchTextUpdated(string text)
        {
            // The search runs first. Any collection change it makes sets ShowRecents to false, so
            // loading the recents afterwards leaves them visible.
            await Content.Search(text);

            // Clearing the text empties the results, so the recent searches are shown again.
            if (string.IsNullOrWhiteSpace(text))
            {
                await LoadRecentSearches();
            }
        }

        Task OnSeeMore(SearchResultGroup group)
        {
            Content.SeeMore(group);
            return Task.CompletedTask;
        }

        void RaiseHasResultsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the results, including a clear, hides the recent list;
            // LoadRecentSearches is what turns it back on.
            ShowRecents = false;
            RaisePropertyChanged(() => this.HasResults);
        }

        async Task LoadRecentSearches()
        {
            var recentSearchResults = await _cache.Load();

            // A null load changes nothing: ShowRecents and the current list stay as they were.
            if (recentSearchResults != null)
            {
                ShowRecents = true;
                RecentSearches.ReplaceWith(recentSearchResults);
            }
        }

        async Task SearchResultSelected(SearchResult result)
        {
            // Navigation runs before saving, so the recent entry is still saved even when the
            // selection closes this view model.
            await OnSelected(result);
            await SaveRecentSearch(result);
        }

        async Task SaveRecentSearch(SearchResult searchResult)
        {
            SearchResult recentResult;
            var snapshot = new TaskCompletionSource<System.Collections.Generic.List<SearchResult>>();

            // Results with a Ref are matched by Ref and the rest by Id, so the same item is moved
            // to the front rather than added twice.
            if (searchResult.Ref != null)
            {
                recentResult = RecentSearches.FirstOrDefault(x => x.Ref == searchResult.Ref);
            }
            else
            {
                recentResult = RecentSearches.FirstOrDefault(x => x.Id == searchResult.Id);
            }

            if (recentResult == null)
            {
                // Did not find a previously existing entry. Add the new result to the beginning of the list of recent results and limit to the maximum number of results.
                Dispatcher.RequestMainThreadAction(() =>
                {
                    // For example, with 20 entries the insert makes 21 and the loop removes the
                    // oldest, leaving 20.
                    RecentSearches.Insert(0, searchResult);
                    while (RecentSearches.Count > MaxRecentSearches)
                    {
                        RecentSearches.RemoveAt(RecentSearches.Count - 1);
                    }
                    snapshot.SetResult(RecentSearches.ToList());
                });
            }
            else
            {
                // Found an existing result. Move the existing result to the beginning of the list of recent results
                Dispatcher.RequestMainThreadAction(() =>
                {
                    // The index is looked up inside the main thread action, because the list could
                    // have changed after the match was found on the calling thread.
                    var oldIndex = RecentSearches.IndexOf(recentResult);

                    // With the match at index 5, it moves to 0 and the entries from 0 to 4 shift
                    // down one place.
                    RecentSearches.Move(oldIndex, 0);
                    snapshot.SetResult(RecentSearches.ToList());
                });
            }

            // The snapshot is taken on the main thread right after the insert or move runs, so it
            // includes the change just requested.
            await _cache.Save(await snapshot.Task);
        }

        async Task OnSelected(SearchResult item)
        {
            // Radio and artist navigation is synchronous. Playlists and albums await an account
            // check, and songs await a playability check.
            switch (item.ResultType)
            {
                case ItemResultType.InternetRadio:
                    OnInternetRadioSelected(item);
                    break;
                case ItemResultType.Artist:
                    OnArtistSelected(item);
                    break;
                case ItemResultType.Playlist:
                    await OnPlaylistSelected(item);
                    break;
                case ItemResultType.Album:
                    // Albums build the same Playlist model and differ only in the details view
                    // they open.
                    await OnPlaylistSelected(item, true);
                    break;                
                case ItemResultType.Song:
                    await OnSongSelected(item);
                    break;
                default:
                    Logger.Debug(string.Format("Unhandled search result type: {0}", item.ResultType));
                    break;
            }
        }

        async Task OnPlaylistSelected(SearchResult result, bool isAlbum = false)
        {
            // The playlist Id comes from the result's Ref, not its Id.
            var playlist = new Playlist
            {
                Id = result.Ref,
                Service = result.Service,
                Name = result.Name,
                ImageUrl = result.Images,
                TrackCount = result.TrackCount,
                Type = result.Type,
                ArtistName = result.ArtistName
            };

            // Without a valid account, a dialog is shown and the screen stays open; nothing is
            // navigated or closed.
            if (await UserHasValidServiceAccounts(playlist))
            {
                if (isAlbum)
                {
                    ShowViewModel<AlbumDetailsViewModel>(new { playlistJson = JsonConvert.SerializeObject(playlist) });
                }
                else if(playlist.TrackCount > 0)
                {
                    ShowViewModel<PlaylistDetailsViewModel>(new { playlistJson = JsonConvert.SerializeObject(playlist) });
                }
                else
                {
                    // A non-album playlist with no tracks opens the radio details view, passing
                    // the playlist JSON under the radioJson key.
                    ShowViewModel<RadioDetailsViewModel>(new { radioJson = JsonConvert.SerializeObject(playlist) });
                }
                Close(this);
            }
        }        

        void OnInternetRadioSelected(SearchResult result)
        {
            var radio = new RadioStationGroup
            {
                Id = result.Ref,
                Name = result.Name,
                ImageUrl = result.Images,
                Description = result.Description,
                Service = result.Service,
                Type = result.Type
            };

            // Unlike playlists, radio stations open with no account check.
            ShowViewModel<RadioDetailsViewModel>(new { radioJson = JsonConvert.SerializeObject(radio) });
            Close(this);
        }

        void OnArtistSelected(SearchResult result)
        {
            // Artists use the result's Id, where playlists, radio and songs use Ref.
            var artist = new Artist
            {
                Id = result.Id,
                Name = result.Name,
                ImageUrl = result.Images,
            };

            ShowViewModel<ArtistDetailsViewModel>(new { artistJson = JsonConvert.SerializeObject(artist) });
            Close(this);
        }

        async Task OnSongSelected(SearchResult result)
        {
            var track = new Track()
            {
                Id = result.Ref,
                Name = result.Name,
                Service = result.Service,
                Type = result.Type
            };

            var playabilityResult = await _playability.CanPlay(track);

            // Only these two outcomes lead to playback; the service account found by the check is
            // passed on to Play.
            if (playabilityResult.Outcome == PlayabilityResult.ResultOutcome.MultipleAudioDevices
                || playabilityResult.Outcome == PlayabilityResult.ResultOutcome.Ok)
            {
                this.Close(this);
                playabilityResult = await _playability.Play(track, null, null, true, playabilityResult.ServiceAccount);
            }
            // Receives the play outcome when playback was attempted, or the original check outcome
            // otherwise, along with a callback that closes this view model.
            HandlePlayabilityResult(playabilityResult, () => this.Close(this));
        }

        async Task<bool> UserHasValidServiceAccounts(Playlist playlist)
        {
            // Any outcome other than Ok counts as having no valid account, including
            // MultipleAudioDevices, which OnSongSelected accepts.
            var result = await _playability.CanPlay(playlist, true);
            if (result.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                // Names the account's service when the check returned one, and otherwise falls
                // back to the playlist's own Service value.
                var serviceName = result.ServiceAccount == null ? playlist.Service : result.ServiceAccount.Name;
                var message = string.Format(Raldalia.Core.Domain.Strings.Translation.searchresults_noaccountdialog_body, serviceName, playlist.Name);

                _dialog.Show(Raldalia.Core.Domain.Strings.Translation.searchresults_noaccountdialog_header,
                             message,
                             Raldalia.Core.Domain.Strings.Translation.general_ok,
                             null);
                return false;
            }

            return true;
        }

        void OnSelectServiceFilterCommand()
        {
            // Opens the service chooser without parameters; the chosen filter is not read back
            // here.
            ShowViewModel<ChooseServiceViewModel>();
        }
    }
}
