/*
 * Claims a device for the user with a PUT to the owner path for DeviceId. Success yields true
 * without reading the body, and failures map to an Error value.
 */
using System.Net;
using System.Net.Http;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.DeltaModule.Api
{
    public class OwnDeviceApiRequest : ApiRequestBase<bool, ApiErrorInfo<OwnDeviceApiRequest.Error>>
    {
        public enum Error
        {
            None,
            Unknown,
            DeviceAlreadyOwned
        }

        public string DeviceId { get; set; }

        protected override string UrlPath
        {
            // DeviceId is inserted as it is; a null id gives a path ending in owner/.
            get { return $"v1/user/devices/owner/{DeviceId}"; }
        }

        protected override HttpMethod HttpMethod => HttpMethod.Put;
        
        protected override bool ParseResponse(ApiResponse<string> response)
        {
            return true;
        }

        protected override ApiErrorInfo<Error> CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            // A 409 Conflict becomes DeviceAlreadyOwned with no response attached; any other
            // failure is Unknown and keeps the response.
            if (apiResponse.StatusCode == HttpStatusCode.Conflict)
            {
                return new ApiErrorInfo<Error>(Error.DeviceAlreadyOwned);
            }
            
            return new ApiErrorInfo<Error>(Error.Unknown, apiResponse);
        }
    }
}
