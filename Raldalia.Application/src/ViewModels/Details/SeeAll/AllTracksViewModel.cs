/*
 * Pages through one artist's tracks on a single service, shows them in a bindable list and plays a
 * chosen track. Init stores the service and artist ids and selects the matching service in the
 * shared content search; OnAppearing then loads the first page and afterwards fetches the service
 * accounts used for playback. When the reported total exceeds the tracks shown, a
 * LoadMorePlaceholder is appended, and the load-more command replaces it with the next page. A
 * ServiceChosenMessage from the service chooser clears the list and reloads it, and pending
 * requests are cancelled when the view disappears or the chooser opens.
 */
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.CoreTypes;
using Raldalia.Core.Domain.Content.Model;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Messenger;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Raldalia.Core.Domain.Strings;
using Raldalia.Application.Services;

namespace Raldalia.Application.ViewModels.Details.SeeAll
{
    public class AllTracksViewModel : ViewModelBase
    {
        readonly IApi _api;
        readonly IPlayabilityService _playabilityService;
        readonly IContentSearch _content;
        readonly IMvxMessenger _messenger;
        readonly IServiceAccounts _serviceAccounts;

        private string _serviceId;
        private string _artistId;

        private MvxAsyncCommand<Track> _trackSelectedCommand;
        private MvxAsyncCommand<LoadMorePlaceholder> _loadMoreCommand;
        /// <summary>
        /// Static, so it is shared by every instance; it serialises the placeholder check in
        /// OnLoadMore and the scheduling of the list update that follows.
        /// </summary>
        static object _lock = new object();
        /// <summary>
        /// Holds the total from the latest response and is compared with Tracks.Count to decide
        /// whether another placeholder is needed.
        /// </summary>
        int _totalNumberTracks;
        private IDisposable _messageSubscription;
        private List<ServiceAccount> _accounts;
        private MvxCommand _selectServiceFilterCommand;
        private CancellationTokenSource _cancellation;
        private CancellationTokenSource _loadMoreCancellation;

        public MvxObservableCollection<ServiceContent> Tracks { get; set; } = new MvxObservableCollection<ServiceContent>();

        public AllTracksViewModel(IApi api, IPlayabilityService playabilityService, IContentSearch content, IMvxMessenger messenger, IServiceAccounts serviceAccounts)
        {
            _api = api;
            _playabilityService = playabilityService;
            _content = content;
            _messenger = messenger;
            _serviceAccounts = serviceAccounts;
            _messageSubscription = _messenger.Subscribe<ServiceChosenMessage>(OnServiceChosenMessage);
        }

        public bool ShouldHidenFilterButton
        {
            get
            {
                // Services with the three listed filter ids are not counted. For example, four
                // services, one of them excluded, leave three, so the button stays visible.
                return Content.Services.Where(s => s.Filter.Id != "idaddy" && s.Filter.Id != "napster" && s.Filter.Id != "kkbox").Count() <= 2;
            }
        }

        public IContentSearch Content { get { return _content; } }

        public int? PageSize { get; set; }

        public MvxAsyncCommand<LoadMorePlaceholder> LoadMoreCommand => _loadMoreCommand ?? (_loadMoreCommand = new MvxAsyncCommand<LoadMorePlaceholder>(OnLoadMore));
        public MvxAsyncCommand<Track> TrackSelectedCommand => _trackSelectedCommand ?? (_trackSelectedCommand = new MvxAsyncCommand<Track>(OnTrackSelected));
        public MvxCommand SelectServiceFilterCommand => _selectServiceFilterCommand ?? (_selectServiceFilterCommand = new MvxCommand(OnSelectServiceFilterCommand));

        public override bool SupportsMiniPlayer => true;
        public void Init(string serviceId, string artistId)
        {
            ViewTitle = Translation.alltracks_header;
            _serviceId = serviceId;
            _artistId = artistId;
            // If no service matches the id, the content search selection is left unchanged.
            var activeService = _content.Services.FirstOrDefault(s => s.Filter.Id == _serviceId);
            if(activeService != null)
            {
                _content.ServiceSelected(activeService);
            }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // Tracks load before the accounts are fetched, so a track chosen in between is played
            // without a service account.
            await LoadTracks();
            _accounts = await _serviceAccounts.GetServices();

        }

        public override Task OnDisappearing()
        {
            // Both sources feed the tokens passed to MakeRequest, so requests still in flight are
            // signalled when the view goes away.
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

        async Task LoadTracks()
        {
            IsBusy = true;
            // Signals any earlier load before its source is replaced, so only the newest request
            // holds a live token.
            _cancellation?.Cancel();
            _cancellation = new CancellationTokenSource();

            var tracks = await _api.MakeRequest<TrackListingApiRequest, TrackListing>(req => SetupRequest(req), _cancellation.Token);

            // On a null response the current list is kept and only the busy flag is cleared.
            if (tracks != null)
            {
                _totalNumberTracks = tracks.TotalTrackCount;
                InvokeOnMainThread(() =>
                {
                    Tracks.ReplaceWith(tracks.Tracks);
                    // Example: a total of 120 with 50 tracks returned adds a placeholder whose
                    // Index is 50, where the next page should start.
                    if (_totalNumberTracks > Tracks.Count)
                    {
                        var placeholder = new LoadMorePlaceholder() { Index = Tracks.Count };
                        Tracks.Add(placeholder);
                    }
                    IsBusy = false;
                });
            }
            else
            {
                IsBusy = false;
            }
        }

        async Task OnLoadMore(LoadMorePlaceholder placeholder)
        {
            _loadMoreCancellation?.Cancel();
            _loadMoreCancellation = new CancellationTokenSource();
            // The placeholder's Index equals the number of real tracks loaded, so the next page
            // starts right after them.
            var newTracks = await _api.MakeRequest<TrackListingApiRequest, TrackListing>(req => SetupRequest(req, placeholder.Index), _loadMoreCancellation.Token);
            if (newTracks != null)
            {
                lock (_lock)
                {
                    // The response is applied only while this placeholder is still the last item.
                    // Example: Index 50 with Count 51 passes; after a reload or another page has
                    // changed the list, the response is dropped.
                    if (placeholder.Index == Tracks.Count - 1)
                    {
                        InvokeOnMainThread(() =>
                        {
                            // The placeholder is removed first so that the new tracks follow the
                            // real ones directly.
                            Tracks.RemoveAt(Tracks.Count - 1);
                            Tracks.AddRange(newTracks.Tracks);
                            _totalNumberTracks = newTracks.TotalTrackCount;
                            if (_totalNumberTracks > Tracks.Count)
                            {
                                var newPlaceholder = new LoadMorePlaceholder() { Index = Tracks.Count };
                                Tracks.Add(newPlaceholder);
                            }
                        });
                    }
                }
            }
        }

        void SetupRequest(TrackListingApiRequest req, int? index = null)
        {
            req.Type = "artist";
            req.Service = _serviceId;
            req.Id = _artistId;
            // Without a page size or start index, the request keeps its own defaults; the first
            // load sends no start index.
            if (PageSize != null) req.ItemsPerPage = PageSize;
            if (index != null) req.StartIndex = index;
        }

        async Task OnTrackSelected(Track track)
        {
            // _accounts is null until OnAppearing has fetched it; a missing match also passes a
            // null account.
            var serviceAccount = _accounts?.FirstOrDefault(x => x.ServiceId == track.Service);
            var result = await _playabilityService.Play(track, serviceAccount: serviceAccount);
            HandlePlayabilityResult(result);
        }

        void OnSelectServiceFilterCommand()
        {
            _cancellation?.Cancel();
            _loadMoreCancellation?.Cancel();
            // Pending loads are cancelled before the chooser opens; a new service comes back
            // through ServiceChosenMessage.
            ShowViewModel<ChooseServiceViewModel>(new { hideall = true });
        }

        void OnServiceChosenMessage(ServiceChosenMessage msg)
        {
            // The service id is read from the shared content search's selected filter, not from
            // the message.
            _serviceId = _content.SelectedServiceFilter.Filter.Id;
            var activeService = _content.Services.FirstOrDefault(s => s.Filter.Id == _serviceId);
            if(activeService != null)
            {
                _content.ServiceSelected(activeService);
            }
            Tracks.Clear();
            // The reload runs without being awaited, and its exceptions are logged instead of
            // reaching the messenger.
            LoadTracks().AndLogExceptions();
        }
    }
}
