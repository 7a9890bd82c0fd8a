// Replaces the maker's missing request classes of Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api:
// AlbumListingApiRequest, GetUserPlaylistsApiRequest, GetPlayMeCutsApiRequest and GetRemoteDevicesApiRequest.
using System.Collections.Generic;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api
{
    /// <summary>
    /// A page of the albums of an artist: GET v1/content/{Service}/{Type}/{Id}/albums?start=&amp;itemsperpage=,
    /// answered with <c>{ "total_playlist_count": n, "playlists": [ Playlist ] }</c>.
    /// </summary>
    public class AlbumListingApiRequest : ApiRequestBase<PlaylistListing>
    {
        /// <summary>Id of the artist.</summary>
        public string Id { get; set; }

        /// <summary>Type of the parent, "artist".</summary>
        public string Type { get; set; }

        /// <summary>Service.</summary>
        public string Service { get; set; }

        /// <summary>Albums wanted; null for the service's page size.</summary>
        public int? ItemsPerPage { get; set; }

        /// <summary>Index of the first album wanted; null for 0.</summary>
        public int? StartIndex { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query(RequestHelper.Path("v1/content", Service, Type, Id, "albums"),
            ("start", StartIndex), ("itemsperpage", ItemsPerPage));

        /// <inheritdoc />
        protected override bool ValidateRequest() =>
            !string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(Type) && !string.IsNullOrEmpty(Service);

        /// <inheritdoc />
        protected override PlaylistListing ParseResponse(ApiResponse<string> response) =>
            RequestHelper.Read<PlaylistListing>(response.Result) ?? new PlaylistListing();
    }

    /// <summary>
    /// A page of the user's own playlists in a service: GET v1/user/services/{ServiceId}/playlists?start=&amp;itemsperpage=,
    /// answered like <see cref="AlbumListingApiRequest"/>.
    /// </summary>
    public class GetUserPlaylistsApiRequest : ApiRequestBase<PlaylistListing>
    {
        /// <summary>The service.</summary>
        public string ServiceId { get; set; }

        /// <summary>Playlists wanted; null for the service's page size.</summary>
        public int? ItemsPerPage { get; set; }

        /// <summary>Index of the first playlist wanted; null for 0.</summary>
        public int? StartIndex { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query(RequestHelper.Path("v1/user/services", ServiceId, "playlists"),
            ("start", StartIndex), ("itemsperpage", ItemsPerPage));

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ServiceId);

        /// <inheritdoc />
        protected override PlaylistListing ParseResponse(ApiResponse<string> response) =>
            RequestHelper.Read<PlaylistListing>(response.Result) ?? new PlaylistListing();
    }

    /// <summary>
    /// The Play Me mixes (cuts) of the user or of one of their listener profiles: GET v1/user/mixes[?profile=],
    /// answered with <c>{ "mixes": [ MyMix ] }</c>.
    /// </summary>
    public class GetPlayMeCutsApiRequest : ApiRequestBase<List<MyMix>>
    {
        /// <summary>The listener profile; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/user/mixes", ("profile", UserProfileId));

        /// <inheritdoc />
        protected override List<MyMix> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<MyMix>(response.Result, "mixes");
    }

    /// <summary>
    /// The devices a service can play on directly: GET v1/user/services/{Service}/devices?speakersonly=,
    /// answered with <c>{ "devices": [ { "id", "name" } ] }</c>.
    /// </summary>
    public class GetRemoteDevicesApiRequest : ApiRequestBase<List<RemoteDevice>>
    {
        /// <summary>The service (lower case).</summary>
        public string Service { get; set; }

        /// <summary>True to list speakers only (no phones or computers).</summary>
        public bool SpeakersOnly { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query(RequestHelper.Path("v1/user/services", Service, "devices"),
            ("speakersonly", SpeakersOnly));

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(Service);

        /// <inheritdoc />
        protected override List<RemoteDevice> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<RemoteDevice>(response.Result, "devices");
    }
}
