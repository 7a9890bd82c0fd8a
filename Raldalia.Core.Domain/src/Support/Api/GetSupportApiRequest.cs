/*
 * Authenticated GET request for support documentation in one language. The raw response body is
 * handed to SupportDocumentation.Parse.
 */
using Teltetec.Core.Infrastructure.Api;
using Raldalia.Core.Domain.Support.Model;
using System.Net.Http;

namespace Raldalia.Core.Domain.Support.Api
{
    public class GetSupportApiRequest : ApiRequestBase<SupportDocumentation>
    {
        #region Properties

        public string Language { get; set; }

        #endregion

        #region Overrides

        public override bool IsUserAuthenticatedRequest
        {
            get { return true; }
        }

        protected override HttpMethod HttpMethod
        {
            get { return HttpMethod.Get; }
        }

        protected override string UrlPath
        {
            // SupportLibrary.SetupRequest fills Language before the request is made. If Language
            // is null, string.Format leaves the lang parameter empty.
            get { return string.Format("v1/support/?lang={0}", Language); }
        }

        protected override SupportDocumentation ParseResponse(ApiResponse<string> response)
        {
            return SupportDocumentation.Parse(response.Result);
        }

        #endregion
    }
}
