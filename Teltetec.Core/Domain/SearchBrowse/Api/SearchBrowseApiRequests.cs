// Replaces the maker's missing request classes of Teltetec.Core.Domain.SearchBrowse.Api (SearchApiRequest,
// TopArtistsApiRequest, ArtistApiRequest, GetRecommendationsApiRequest, TrackListingApiRequest) and adds the two
// browse requests BrowsableContentServices needs. Paths follow the existing v1/... requests.
using System.Collections.Generic;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.SearchBrowse.Api
{
    /// <summary>
    /// Searches the user's services: GET v1/search?q=&amp;type=&amp;service=&amp;start=&amp;itemsperpage=,
    /// answered with <c>{ "results": [ SearchResultGroup ] }</c>.
    /// </summary>
    public class SearchApiRequest : ApiRequestBase<List<SearchResultGroup>>
    {
        /// <summary>Text to search for.</summary>
        public string SearchText { get; set; }

        /// <summary>Kind of results wanted (its ResultType); null for every kind.</summary>
        public SearchResultGroup SearchType { get; set; }

        /// <summary>Service to search; null for all the user's services.</summary>
        public string Service { get; set; }

        /// <summary>Index of the first result wanted (per kind).</summary>
        public int? StartIndex { get; set; }

        /// <summary>Results wanted per kind.</summary>
        public int? ItemsPerPage { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/search",
            ("q", SearchText), ("type", SearchType?.ResultType.ToString().ToLowerInvariant()), ("service", Service),
            ("start", StartIndex), ("itemsperpage", ItemsPerPage));

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrWhiteSpace(SearchText);

        /// <inheritdoc />
        protected override List<SearchResultGroup> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<SearchResultGroup>(response.Result, "results");
    }

    /// <summary>
    /// The most popular artists: GET v1/artists/top?itemsperpage=, answered with <c>{ "artists": [ Artist ] }</c>.
    /// </summary>
    public class TopArtistsApiRequest : ApiRequestBase<List<Artist>>
    {
        /// <summary>Number of artists wanted.</summary>
        public int? ItemsPerPage { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/artists/top", ("itemsperpage", ItemsPerPage));

        /// <inheritdoc />
        protected override List<Artist> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<Artist>(response.Result, "artists");
    }

    /// <summary>
    /// One artist with biography and similar artists: GET v1/artists/{ArtistID}, answered with an Artist object.
    /// </summary>
    public class ArtistApiRequest : ApiRequestBase<Artist>
    {
        /// <summary>The artist's id.</summary>
        public string ArtistID { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Path("v1/artists", ArtistID);

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ArtistID);

        /// <inheritdoc />
        protected override Artist ParseResponse(ApiResponse<string> response) => RequestHelper.Read<Artist>(response.Result);
    }

    /// <summary>
    /// Recommendations for the user: GET v1/user/recommendations?type=&amp;service=, answered with
    /// <c>{ "content": [ RadioStationGroup ] }</c>.
    /// </summary>
    public class GetRecommendationsApiRequest : ApiRequestBase<Recommendations>
    {
        /// <summary>Kind of content wanted, e.g. Stations.</summary>
        public ItemResultType ItemType { get; set; }

        /// <summary>Service the recommendations come from.</summary>
        public string ServiceId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/user/recommendations",
            ("type", ItemType.ToString().ToLowerInvariant()), ("service", ServiceId));

        /// <inheritdoc />
        protected override Recommendations ParseResponse(ApiResponse<string> response) =>
            RequestHelper.Read<Recommendations>(response.Result) ?? new Recommendations();
    }

    /// <summary>
    /// A page of the tracks of a playlist, album or artist: GET v1/content/{Service}/{Type}/{Id}/tracks?start=&amp;itemsperpage=,
    /// answered with <c>{ "total_track_count": n, "tracks": [ Track ] }</c>.
    /// </summary>
    public class TrackListingApiRequest : ApiRequestBase<TrackListing>
    {
        /// <summary>Id of the playlist, album or artist.</summary>
        public string Id { get; set; }

        /// <summary>Its type: "playlist", "album" or "artist".</summary>
        public string Type { get; set; }

        /// <summary>Its service.</summary>
        public string Service { get; set; }

        /// <summary>Tracks wanted; null for the service's page size.</summary>
        public int? ItemsPerPage { get; set; }

        /// <summary>Index of the first track wanted; null for 0.</summary>
        public int? StartIndex { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query(RequestHelper.Path("v1/content", Service, Type, Id, "tracks"),
            ("start", StartIndex), ("itemsperpage", ItemsPerPage));

        /// <inheritdoc />
        protected override bool ValidateRequest() =>
            !string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(Type) && !string.IsNullOrEmpty(Service);

        /// <inheritdoc />
        protected override TrackListing ParseResponse(ApiResponse<string> response) =>
            RequestHelper.Read<TrackListing>(response.Result) ?? new TrackListing();
    }

    /// <summary>
    /// The services that can be browsed: GET v1/browse, answered with <c>{ "services": [ BrowsableContentService ] }</c>.
    /// </summary>
    public class GetBrowsableServicesApiRequest : ApiRequestBase<List<BrowsableContentService>>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/browse";

        /// <inheritdoc />
        protected override List<BrowsableContentService> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<BrowsableContentService>(response.Result, "services");
    }

    /// <summary>
    /// The groups of a browsable service: GET v1/browse/{ServiceId} (root) or v1/browse/{ServiceId}/{GroupId},
    /// answered with <c>{ "groups": [ RadioStationGroup ] }</c>.
    /// </summary>
    public class BrowseGroupsApiRequest : ApiRequestBase<List<RadioStationGroup>>
    {
        /// <summary>The service.</summary>
        public string ServiceId { get; set; }

        /// <summary>The group to open; null for the root.</summary>
        public string GroupId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => GroupId == null
            ? RequestHelper.Path("v1/browse", ServiceId)
            : RequestHelper.Path("v1/browse", ServiceId, GroupId);

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ServiceId);

        /// <inheritdoc />
        protected override List<RadioStationGroup> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<RadioStationGroup>(response.Result, "groups");
    }
}
