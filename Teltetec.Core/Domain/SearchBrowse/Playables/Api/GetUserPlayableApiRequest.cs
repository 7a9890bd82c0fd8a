// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.Playables.Api.GetUserPlayableApiRequest
// (written from Raldalia.Application PlayerViewModel/PlayerMenuViewModel and Raldalia.Core.Domain PresetCache).
using Teltetec.Core.Domain.Playables.Model;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.SearchBrowse.Playables.Api
{
    /// <summary>
    /// One of the user's playables: GET v1/user/playables/{PlayableId}, answered with a Playable.
    /// </summary>
    public class GetUserPlayableApiRequest : ApiRequestBase<Playable>
    {
        /// <summary>The playable's id (e.g. a preset's station id).</summary>
        public string PlayableId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => RequestHelper.Path("v1/user/playables", PlayableId);

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(PlayableId);

        /// <inheritdoc />
        protected override Playable ParseResponse(ApiResponse<string> response) => RequestHelper.Read<Playable>(response.Result);
    }
}
