/*
 * Shows an artist's albums from one music service as a paged list and extends it on demand. Init
 * stores the service and artist ids and applies the matching filter to the shared content search.
 * OnAppearing then loads the first page. When more albums exist than are shown, a
 * LoadMorePlaceholder is appended whose Index is the next start offset. LoadMoreCommand on that
 * placeholder fetches the following page and swaps the placeholder for it, and a
 * ServiceChosenMessage clears the list and reloads it from the start.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.Content.Model;
using Raldalia.Core.Domain.CoreTypes;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;

using IApi = Teltetec.Core.Infrastructure.Api.IApi;
using Playlist = Teltetec.Core.Infrastructure.CoreTypes.Playlist;

namespace Raldalia.Application.ViewModels.Details.SeeAll
{
    public class AllAlbumsViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private readonly IContentSearch _content;
        private readonly IMvxMessenger _messenger;
        private string _serviceId;
        private string _artistId;
        private MvxCommand<Playlist> _albumSelectedCommand;
        private MvxAsyncCommand<LoadMorePlaceholder> _loadMoreCommand;
        private int _totalNumberAlbums;
        private IDisposable _messageSubscription;
        private MvxCommand _selectServiceFilterCommand;
        /// <summary>
        /// Static, so this one lock object is shared by every instance of this view model.
        /// </summary>
        private static object _lock = new object();
        private CancellationTokenSource _cancellation;
        private CancellationTokenSource _loadMoreCancellation;

        public AllAlbumsViewModel(IApi api, IContentSearch content, IMvxMessenger messenger)
        {
            _api = api;
            _content = content;
            _messenger = messenger;

            _messageSubscription = _messenger.Subscribe<ServiceChosenMessage>(OnServiceChosenMessage);
        }

        public MvxObservableCollection<ServiceContent> Albums { get; set; } = new MvxObservableCollection<ServiceContent>();

        /// <summary>
        /// True when at most two services remain after three specific service ids are left out of
        /// the count, so there is little to filter between.
        /// </summary>
        public bool ShouldHidenFilterButton
        {
            //Just to filter out IDAddy, Nappster, KKBox
            get { return (Content.Services.Where(s => s.Filter.Id != "idaddy" && s.Filter.Id != "napster" && s.Filter.Id != "kkbox").Count() <= 2); }
        }

        public IContentSearch Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Items requested per page; null leaves the request's own page size untouched.
        /// </summary>
        public int? PageSize { get; set; } = 10;

        public MvxCommand<Playlist> AlbumSelectedCommand
        {
            get { return _albumSelectedCommand ?? (_albumSelectedCommand = new MvxCommand<Playlist>(OnAlbumSelected)); }
        }

        public MvxAsyncCommand<LoadMorePlaceholder> LoadMoreCommand
        {
            get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxAsyncCommand<LoadMorePlaceholder>(OnLoadMore)); }
        }

        public MvxCommand SelectServiceFilterCommand
        {
            get { return _selectServiceFilterCommand ?? (_selectServiceFilterCommand = new MvxCommand(OnSelectServiceFilterCommand)); }
        }

        public override bool SupportsMiniPlayer { get { return true; } }

        /// <summary>
        /// Called with the navigation parameters before the view appears. If no service matches
        /// serviceId, the content search keeps its current selection, but requests still use the
        /// given id.
        /// </summary>
        public void Init(string serviceId, string artistId)
        {
            ViewTitle = Core.Domain.Strings.Translation.allalbums_header;
            _serviceId = serviceId;
            _artistId = artistId;

            var selectedFilter = _content.Services.FirstOrDefault(s => s.Filter.Id == _serviceId);
            if (selectedFilter != null)
            {
                _content.ServiceSelected(selectedFilter);
            }
        }

        public async override Task OnAppearing()
        {
            await base.OnAppearing();
            await LoadAlbums();
        }

        public override Task OnDisappearing()
        {
            _cancellation?.Cancel();
            _loadMoreCancellation?.Cancel();
            return base.OnDisappearing();
        }

        protected override void OnClose()
        {
            _messageSubscription?.Dispose();
            _messageSubscription = null;
            base.OnClose();
        }

        /// <summary>
        /// Cancels any earlier first-page request before starting a new one. Example: with PageSize
        /// 10 and a TotalPlaylistCount of 25, ten albums are shown followed by a placeholder with
        /// Index 10.
        /// </summary>
        private async Task LoadAlbums()
        {
            IsBusy = true;

            _cancellation?.Cancel();
            _cancellation = new CancellationTokenSource();

            var albums = await _api.MakeRequest<AlbumListingApiRequest, PlaylistListing>(req =>
            {
                SetupRequest(req);
            }, _cancellation.Token);

            // A null listing leaves Albums as it was and only clears IsBusy.
            if (albums != null)
            {
                _totalNumberAlbums = albums.TotalPlaylistCount;

                // The collection and IsBusy are changed on the main thread because the view is
                // bound to them.
                InvokeOnMainThread(() =>
                {
                    Albums.ReplaceWith(albums.Playlists);
                    if (_totalNumberAlbums > Albums.Count)
                    {
                        var placeholder = new LoadMorePlaceholder { Index = Albums.Count };
                        Albums.Add(placeholder);
                    }

                    IsBusy = false;
                });
            }
            else
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Continuing the example, the placeholder with Index 10 requests StartIndex 10. The
        /// placeholder is removed and ten albums are appended, giving 20 items and a new
        /// placeholder with Index 20. The next call adds the last five and no further placeholder.
        /// </summary>
        private async Task OnLoadMore(LoadMorePlaceholder placeholder)
        {
            _loadMoreCancellation?.Cancel();
            _loadMoreCancellation = new CancellationTokenSource();

            var newAlbums = await _api.MakeRequest<AlbumListingApiRequest, PlaylistListing>(
                req => SetupRequest(req, placeholder.Index), _loadMoreCancellation.Token);

            if (newAlbums != null)
            {
                lock (_lock)
                {
                    // The page is applied only while the last item sits at this placeholder's
                    // Index, meaning the list has not grown or been cleared since the request
                    // started; otherwise the result is dropped.
                    if (placeholder.Index == Albums.Count - 1)
                    {
                        InvokeOnMainThread(() =>
                        {
                            Albums.RemoveAt(Albums.Count - 1);
                            Albums.AddRange(newAlbums.Playlists);
                            _totalNumberAlbums = newAlbums.TotalPlaylistCount;

                            if (_totalNumberAlbums > Albums.Count)
                            {
                                var loadMorePlaceholder = new LoadMorePlaceholder { Index = Albums.Count };
                                Albums.Add(loadMorePlaceholder);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// index is the start offset of a later page; null leaves StartIndex unset so the first
        /// page is fetched.
        /// </summary>
        private void SetupRequest(AlbumListingApiRequest req, int? index = null)
        {
            req.Type = "artist";
            req.Service = _serviceId;
            req.Id = _artistId;
            if (PageSize != null)
            {
                req.ItemsPerPage = PageSize;
            }
            if (index != null)
            {
                req.StartIndex = index;
            }
        }

        private void OnAlbumSelected(Playlist playlist)
        {
            ShowViewModel<AlbumDetailsViewModel>(new { playlistJson = JsonConvert.SerializeObject(playlist) });
        }

        private void OnSelectServiceFilterCommand()
        {
            // Pending loads are cancelled before the service chooser opens, since choosing a
            // service reloads the list anyway.
            _cancellation?.Cancel();
            _loadMoreCancellation?.Cancel();

            ShowViewModel<ChooseServiceViewModel>(new { hideall = true });
        }

        private void OnServiceChosenMessage(ServiceChosenMessage msg)
        {
            // The service comes from the content search's current selection, not from the message
            // itself.
            _serviceId = _content.SelectedServiceFilter.Filter.Id;

            var selectedFilter = _content.Services.FirstOrDefault(s => s.Filter.Id == _serviceId);
            if (selectedFilter != null)
            {
                _content.ServiceSelected(selectedFilter);
            }

            // Emptied at once so the previous service's albums are not shown while the new ones
            // load.
            Albums.Clear();
            LoadAlbums().AndLogExceptions();
        }
    }
}
