// Replaces the maker's missing request classes of Teltetec.Core.Domain.Playables.Api: CreatePlayableApiRequest,
// CreateServicePlayableApiRequest and RemotePlaybackApiRequest (written from Raldalia.Application PlayabilityService).
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Domain.Playables.Model;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.Playables.Api
{
    /// <summary>
    /// Makes a playable of some content for a speaker: POST v1/user/playables with
    /// <c>{ "device_id", "profile", "service", "kind", "content": { ... } }</c>, answered with a Playable.
    /// </summary>
    public class CreatePlayableApiRequest : ApiRequestBase<Playable, PlayableError>
    {
        /// <summary>What to play: a playlist, track, radio station or dynamic content (artist, mix).</summary>
        public Content Content { get; set; }

        /// <summary>The speaker it is for.</summary>
        public string DeviceId { get; set; }

        /// <summary>The listener profile whose taste a dynamic playable follows; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <summary>Service to play from; null for the content's own service.</summary>
        public string Service { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user/playables";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool ValidateRequest() => Content != null;

        /// <inheritdoc />
        protected override string BuildRequestBody() => JsonConvert.SerializeObject(new
        {
            device_id = DeviceId,
            profile = UserProfileId,
            service = Service ?? (Content as ServiceContent)?.Service,
            kind = RequestHelper.KindOf(Content),
            content = Content
        }, RequestBodySerializationSettings);

        /// <inheritdoc />
        protected override Playable ParseResponse(ApiResponse<string> response) => RequestHelper.Read<Playable>(response.Result);

        /// <inheritdoc />
        protected override PlayableError CreateErrorInfo(ApiResponse<string> apiResponse) => PlayableError.From(apiResponse);
    }

    /// <summary>
    /// Asks a music service to make a playable of (dynamic) content, to open in its app or play on its
    /// devices: POST v1/user/services/{Service}/playables with <c>{ "device_id", "profile", "kind", "content" }</c>,
    /// answered with <c>{ "ref" }</c>.
    /// </summary>
    public class CreateServicePlayableApiRequest : ApiRequestBase<ServicePlayable, PlayableError>
    {
        /// <summary>What to play.</summary>
        public Content Content { get; set; }

        /// <summary>The device it is for; empty for none.</summary>
        public string DeviceId { get; set; }

        /// <summary>The service (lower-case name).</summary>
        public string Service { get; set; }

        /// <summary>The listener profile; null for the user's own.</summary>
        public string UserProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Path("v1/user/services", Service, "playables");

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool ValidateRequest() => Content != null && !string.IsNullOrEmpty(Service);

        /// <inheritdoc />
        protected override string BuildRequestBody() => JsonConvert.SerializeObject(new
        {
            device_id = DeviceId,
            profile = UserProfileId,
            kind = RequestHelper.KindOf(Content),
            content = Content
        }, RequestBodySerializationSettings);

        /// <inheritdoc />
        protected override ServicePlayable ParseResponse(ApiResponse<string> response) => RequestHelper.Read<ServicePlayable>(response.Result);

        /// <inheritdoc />
        protected override PlayableError CreateErrorInfo(ApiResponse<string> apiResponse) => PlayableError.From(apiResponse);
    }

    /// <summary>
    /// Asks a music service to play content on one of its devices: POST
    /// v1/user/services/{Service}/devices/{RemoteDeviceId}/play with <c>{ "content_id", "start_index" }</c>;
    /// true on success.
    /// </summary>
    public class RemotePlaybackApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The service's id of the device.</summary>
        public string RemoteDeviceId { get; set; }

        /// <summary>Id (or service playable ref) of the content to play.</summary>
        public string ContentId { get; set; }

        /// <summary>The service (lower case).</summary>
        public string Service { get; set; }

        /// <summary>Track to start at; null for the first.</summary>
        public int? StartIndex { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Path("v1/user/services", Service, "devices", RemoteDeviceId, "play");

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool ValidateRequest() =>
            !string.IsNullOrEmpty(Service) && !string.IsNullOrEmpty(RemoteDeviceId) && !string.IsNullOrEmpty(ContentId);

        /// <inheritdoc />
        protected override string BuildRequestBody() => JsonConvert.SerializeObject(new
        {
            content_id = ContentId,
            start_index = StartIndex
        }, RequestBodySerializationSettings);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }
}
