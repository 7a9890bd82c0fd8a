/*
 * Fetches the devices the current user owns. ParseHelper.CreateList builds the list from the
 * "devices" member of the JSON reply.
 */
using System.Collections.Generic;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Json;

namespace Teltetec.Core.Domain.DeltaModule.Api
{
    public class GetOwnedDevicesApiRequest : ApiRequestBase<List<RegisteredDevice>>
    {
        protected override string UrlPath => $"v1/user/devices/owner";
        protected override List<RegisteredDevice> ParseResponse(ApiResponse<string> response)
        {
            return ParseHelper.CreateList<RegisteredDevice>(response.Result, "devices");
        }
    }
}
