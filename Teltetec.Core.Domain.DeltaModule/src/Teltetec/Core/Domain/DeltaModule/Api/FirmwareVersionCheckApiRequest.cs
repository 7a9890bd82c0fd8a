/*
 * Asks the firmware endpoint about one device and turns the JSON reply into a
 * FirmwareCheckResponse, stamped with the check time and the device id. A 404 counts as success
 * and yields null, so callers must treat null as no firmware information.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;
using Teltetec.Core.Infrastructure.Api;
using System;
using System.Net;
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.DeltaModule.Api
{
    public class FirmwareVersionCheckApiRequest : ApiRequestBase<FirmwareCheckResponse>
    {
        public string Region { get; set; }
        public AudioDevice Device { get; set; }
        public string FwVersion { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// Spaces are removed from the module display name, so "Delta One" becomes "DeltaOne". A
        /// null anywhere in the ?. chain leaves that query value empty.
        /// </summary>
        protected override string UrlPath => $"v1/devices/firmware?devicetype={Device?.ModuleName?.DisplayName?.Replace(" ", System.String.Empty)}&version={FwVersion}&serial={Device?.SerialNumber}&region={Region}&lang={Language}&test=false";

        protected override bool IsSuccessStatusCode(HttpStatusCode code, bool isInNormalSuccessRange)
        {
            return code == HttpStatusCode.NotFound || base.IsSuccessStatusCode(code, isInNormalSuccessRange);
        }

        /// <summary>
        /// Unlike UrlPath, this reads Device.Id directly, so Device must be set by the time a
        /// non-404 reply is parsed.
        /// </summary>
        protected override FirmwareCheckResponse ParseResponse(ApiResponse<string> response)
        {
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            var firmwareResponse = JsonConvert.DeserializeObject<FirmwareCheckResponse>(response.Result);
            firmwareResponse.CheckTime = ServerTime.UtcNow;
            firmwareResponse.DeviceId = Device.Id;
            return firmwareResponse;
        }
    }
}
