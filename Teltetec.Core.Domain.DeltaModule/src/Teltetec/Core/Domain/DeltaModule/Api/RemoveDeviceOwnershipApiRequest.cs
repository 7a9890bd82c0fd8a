/*
 * Removes a device's ownership with a DELETE on the same owner path that OwnDeviceApiRequest uses
 * to claim it. Success yields true without reading the body.
 */
using System.Net;
using System.Net.Http;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.DeltaModule.Api
{
    public class RemoveDeviceOwnershipApiRequest : ApiRequestBase<bool, ApiErrorInfo<RemoveDeviceOwnershipApiRequest.Error>>
    {
        public enum Error
        {
            None,
            Unknown,
            CouldNotRemoveOwnership,
        }

        public string DeviceId { get; set; }

        protected override string UrlPath
        {
            // A null DeviceId gives a path ending in owner/, as in the claim request.
            get { return $"v1/user/devices/owner/{DeviceId}"; }
        }

        protected override HttpMethod HttpMethod => HttpMethod.Delete;
        
        protected override bool ParseResponse(ApiResponse<string> response)
        {
            return true;
        }

         protected override ApiErrorInfo<Error> CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            // A 409 Conflict maps to CouldNotRemoveOwnership with no response attached; other
            // failures become Unknown and carry the response.
            if (apiResponse.StatusCode == HttpStatusCode.Conflict)
            {
                return new ApiErrorInfo<Error>(Error.CouldNotRemoveOwnership);
            }
            
            return new ApiErrorInfo<Error>(Error.Unknown, apiResponse);
        }
    }
}
