using MvvmCross.Core.ViewModels;
using System.Linq;
using System;
using Raldalia.Core.Domain.Strings;
using Teltetec.Core.Domain.SearchBrowse.Api;
using System.Collections.Generic;
using Raldalia.Core.Domain.CoreTypes;
using System.Threading.Tasks;
using Raldalia.Application.Services;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api;

namespace Raldalia.Application.ViewModels.Details
{
    /// <summary>
    /// Base class for detail screens that page through a playlist's tracks. A subclass sets
    /// Playlist, Id, Service and PageSize, then calls Init for the image and LoadData for the first
    /// page. All results live in ContentGroups[0]. While more tracks remain on the server, that
    /// list ends in a LoadMorePlaceholder whose Index is the next start index. OnLoadMore swaps the
    /// placeholder for the next page, and track selection plays the playlist from the chosen
    /// position in that list.
    /// </summary>
    public abstract class TrackListingDetailsViewModelBase : DetailsViewModelBase
    {
        private readonly IApi _api;

        public string TrackCountText { get; set; }

        public string Service { get; set; }


        /// <summary>
        /// The server's total count. Paging compares it with the list length to decide whether
        /// another placeholder is needed.
        /// </summary>
        public int TotalNumberTracks { get; set; }

        /// <summary>
        /// When null, no page size is sent and the server's default applies.
        /// </summary>
        public int? PageSize { get; set; }

        public MvxObservableCollection<ContentGroup> ContentGroups { get; } = new MvxObservableCollection<ContentGroup>();

        public Playlist Playlist { get; protected set; }

        protected string Id { get; set; }

        /// <summary>
        /// Serialises concurrent load-more completions that edit the shared track list.
        /// </summary>
        readonly object _lock = new object();

        protected TrackListingDetailsViewModelBase(IApi api)
        {
            _api = api;
        }

        protected void Init()
        {
            // ImageUri is only replaced when a non-empty URL exists. Otherwise the earlier value
            // stays.
            var biggestImageUrl = Playlist.ImageUrl?.Biggest?.ToString();
            if (!string.IsNullOrEmpty(biggestImageUrl))
            {
                ImageUri = new Uri(biggestImageUrl);
            }
        }

        protected async Task LoadData()
        {
            // If the groups are already filled, nothing is fetched, so appearing again does not
            // duplicate the list.
            if (ContentGroups.Count > 0)
                return;

            IsBusy = true;
            var trackListing = await _api.MakeRequest<TrackListingApiRequest, TrackListing, ApiErrorInfo>(req =>
            {
                SetupRequest(req);
            }, HandleApiErrorAndGoBack);
            IsBusy = false;

            if (trackListing != null)
            {
                // An account that cannot list tracks leaves the page empty, even after a
                // successful request.
                if (ServiceAccount != null && ServiceAccount.CanListTracks == false)
                    return;

                if (trackListing.TotalTrackCount > 0)
                {
                    TotalNumberTracks = trackListing.TotalTrackCount;
                    TrackCountText = string.Format(Translation.playlistdetails_trackcount, trackListing.TotalTrackCount);

                    var results = new List<Content>();
                    results.AddRange(trackListing.Tracks);

                    // For example, with 120 total tracks and 50 returned, the placeholder gets
                    // Index 50 and the list holds 51 items.
                    if (TotalNumberTracks > results.Count)
                    {
                        var loadMorePlaceholder = new LoadMorePlaceholder
                        {
                            Index = results.Count
                        };
                        results.Add(loadMorePlaceholder);
                    }

                    InvokeOnMainThread(() => ContentGroups.Add(new ContentGroup
                        {
                            Name = TrackCountText,
                            Service = Service,
                            GroupType = ItemResultType.RecentlyPlayedGroup,
                            RecentPlays = results
                        })
                    );
                }
            }
        }

        protected override async Task OnLoadMore(LoadMorePlaceholder placeholder)
        {
            TrackListing trackListing = null;

            // This overload is called without the error handler that LoadData passes, so a failure
            // simply leaves the list unchanged.
            trackListing = await _api.MakeRequest<TrackListingApiRequest, TrackListing>(req =>
                {
                    SetupRequest(req, placeholder.Index);

                });

            if (trackListing != null)
            {
                lock (_lock)
                {
                    // The placeholder must still be the last item. A second completion for a
                    // placeholder that has already been replaced is ignored. Continuing the
                    // example, Index 50 matches Count 51 − 1, 50 tracks are appended, and since
                    // 100 < 120 a new placeholder gets Index 100. The next page of 20 reaches 120
                    // and adds no placeholder.
                    if (placeholder.Index == ContentGroups[0].RecentPlays.Count - 1)
                    {
                        ContentGroups[0].RecentPlays.RemoveAt(ContentGroups[0].RecentPlays.Count - 1);
                        ContentGroups[0].RecentPlays.AddRange(trackListing.Tracks);

                        if (TotalNumberTracks > ContentGroups[0].RecentPlays.Count)
                        {
                            var loadMorePlaceholder = new LoadMorePlaceholder
                            {
                                Index = ContentGroups[0].RecentPlays.Count
                            };

                            ContentGroups[0].RecentPlays.Add(loadMorePlaceholder);
                        }

                        // Swapping in a new group object that wraps the same list makes the
                        // collection raise a change for the whole group. This new group does not
                        // set Service.
                        var cg = new List<ContentGroup>();
                        cg.Add(new ContentGroup
                        {
                            Name = TrackCountText,
                            GroupType = ItemResultType.RecentlyPlayedGroup,
                            RecentPlays = ContentGroups[0].RecentPlays
                        });

                        InvokeOnMainThread(() =>
                        {
                            ContentGroups.ReplaceWith(cg);
                        });
                    }
                }
            }
        }

        protected override async Task OnPlay()
        {
            await ShowLauncherPromptIfRequired(() => CanPlay(Playlist), async () =>
            {
                var result = await Playability.Play(Playlist, null, 0, true, ServiceAccount);
                HandlePlayabilityResult(result);
            });
        }

        protected override async Task OnTrackSelected(ServiceContent content)
        {
            var track = content as Track;
            // Only a Track explicitly marked unavailable is ignored. Other content, or a track
            // with an unknown availability, goes on to play.
            if (track?.Available == false)
                return;

            // The index within the group list doubles as the playback start position. IndexOf
            // gives -1 when the item is not found.
            var trackIndex = ContentGroups?[0].RecentPlays.IndexOf(content);

            await ShowLauncherPromptIfRequired(() => CanPlay(Playlist), async () =>
            {
                var result = await Playability.Play(Playlist, null, trackIndex, true, ServiceAccount);
                HandlePlayabilityResult(result);
            });
        }

        bool CanPlay(Playlist playlist)
        {
            // This waits synchronously on the CanPlay task through .Result.
            return Playability.CanPlay(Playlist).Result.Outcome == PlayabilityResult.ResultOutcome.Ok;
        }

        /// <summary>
        /// The first page leaves StartIndex unset. Later pages pass the placeholder's Index as the
        /// start.
        /// </summary>
        void SetupRequest(TrackListingApiRequest req, int? index = null)
        {
            req.Id = Id;
            req.Type = Playlist.Type;
            req.Service = Playlist.Service;
            if (PageSize.HasValue)
            {
                req.ItemsPerPage = PageSize;
            }

            if (index != null)
            {
                req.StartIndex = index;
            }
        }
    }
}
