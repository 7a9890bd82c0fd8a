// Replaces the maker's missing request classes of Teltetec.Core.Domain.TasteProfile.Api (written from Raldalia.Application
// FavouritesViewModel, ArtistSelectionViewModel, GenreSelectionViewModel and the Tasty service).
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.TasteProfile.Api
{
    /// <summary>
    /// The taste profile of the user or of a listener profile: GET v1/user/tasteprofile[?profile=][&amp;force=true],
    /// answered with a UserTasteProfile.
    /// </summary>
    public class GetTasteProfileApiRequest : ApiRequestBase<UserTasteProfile>
    {
        /// <summary>True to have the cloud work the profile out afresh (after changes).</summary>
        public bool ForceUpdate { get; set; }

        /// <summary>The listener profile; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/user/tasteprofile",
            ("profile", UserProfileId), ("force", ForceUpdate ? (object)true : null));

        /// <inheritdoc />
        protected override UserTasteProfile ParseResponse(ApiResponse<string> response) =>
            RequestHelper.Read<UserTasteProfile>(response.Result) ?? new UserTasteProfile();
    }

    /// <summary>
    /// Likes artists or content, or dislikes content: POST v1/user/tasteprofile/items[?profile=] with
    /// <c>{ "liked_artists": [ item ], "liked_service_content": [ item ], "disliked_service_content": [ item ] }</c>
    /// (each item <c>{ "id", "type", "service", "name", "image_url" }</c>); true on success.
    /// </summary>
    public class AddTasteProfileItemsApiRequest : ApiRequestBase<bool>
    {
        /// <summary>Artists to like.</summary>
        public IEnumerable<TasteProfileItem> LikedArtists { get; set; }

        /// <summary>Albums, playlists, tracks or radio to like.</summary>
        public IEnumerable<TasteProfileItem> LikedServiceContent { get; set; }

        /// <summary>Tracks to dislike.</summary>
        public IEnumerable<TasteProfileItem> DislikedServiceContent { get; set; }

        /// <summary>The listener profile; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/user/tasteprofile/items", ("profile", UserProfileId));

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool ValidateRequest() =>
            (LikedArtists?.Any() ?? false) || (LikedServiceContent?.Any() ?? false) || (DislikedServiceContent?.Any() ?? false);

        /// <inheritdoc />
        protected override string BuildRequestBody() => JsonConvert.SerializeObject(new
        {
            liked_artists = LikedArtists?.ToList(),
            liked_service_content = LikedServiceContent?.ToList(),
            disliked_service_content = DislikedServiceContent?.ToList()
        }, RequestBodySerializationSettings);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }

    /// <summary>
    /// Unlikes an artist (or other item known by id and type): DELETE v1/user/tasteprofile/items/{type}/{id}[?profile=]; true on success.
    /// </summary>
    public class DeleteTasteProfileItemApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The item (its Id and Type are used).</summary>
        public TasteProfileItem Item { get; set; }

        /// <summary>The listener profile; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query(RequestHelper.Path("v1/user/tasteprofile/items", Item?.Type, Item?.Id),
            ("profile", UserProfileId));

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Delete;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(Item?.Id) && !string.IsNullOrEmpty(Item.Type);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }

    /// <summary>
    /// Unlikes (or un-dislikes) service content: DELETE v1/user/tasteprofile/servicecontent/{service}/{id}[?type=][&amp;profile=];
    /// true on success.
    /// </summary>
    public class DeleteTasteProfileServiceContentApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The content.</summary>
        public ServiceContent Item { get; set; }

        /// <summary>The listener profile; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query(
            RequestHelper.Path("v1/user/tasteprofile/servicecontent", Item?.Service, Item?.Id),
            ("type", Item?.Type), ("profile", UserProfileId));

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Delete;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(Item?.Id) && !string.IsNullOrEmpty(Item.Service);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }

    /// <summary>
    /// The genres to choose from: GET v1/tasteprofile/categories, answered with <c>{ "categories": [ { "id", "name" } ] }</c>.
    /// </summary>
    public class GetCategoriesApiRequest : ApiRequestBase<List<ProfileCategory>>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/tasteprofile/categories";

        /// <inheritdoc />
        protected override List<ProfileCategory> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<ProfileCategory>(response.Result, "categories");
    }

    /// <summary>
    /// Suggested artists for one or more genres: GET v1/tasteprofile/categories/{GenresKey}/items?itemsperpage=[&amp;profile=],
    /// answered with <c>{ "items": [ { "id", "type", "name", "image_url" } ] }</c> (up to itemsperpage per genre).
    /// </summary>
    public class GetCategoryItemsApiRequest : ApiRequestBase<List<ProfileCategoryItem>>
    {
        /// <summary>The genres, as made by <see cref="BuildGenresKey"/>.</summary>
        public string GenresKey { get; set; }

        /// <summary>Items wanted per genre.</summary>
        public int? ItemsPerPage { get; set; }

        /// <summary>The listener profile (its likes are left out); null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <summary>
        /// The key for a set of genre ids: the ids sorted, escaped and joined with "+" (e.g. "jazz+rock");
        /// null when there are none.
        /// </summary>
        public static string BuildGenresKey(List<string> ids)
        {
            var usable = ids?.Where(id => !string.IsNullOrEmpty(id)).Distinct().OrderBy(id => id, System.StringComparer.Ordinal).ToList();
            return usable == null || usable.Count == 0 ? null : string.Join("+", usable.Select(System.Uri.EscapeDataString));
        }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Query("v1/tasteprofile/categories/" + GenresKey + "/items",
            ("itemsperpage", ItemsPerPage), ("profile", UserProfileId));

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(GenresKey);

        /// <inheritdoc />
        protected override List<ProfileCategoryItem> ParseResponse(ApiResponse<string> response) =>
            RequestHelper.ReadList<ProfileCategoryItem>(response.Result, "items");
    }
}
