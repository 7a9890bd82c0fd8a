/*
 * Registers a device with the user's account through a PUT to a path that carries the device id.
 * The JSON body holds the device's name, type, signal strength, check-in time, serial, country and
 * firmware version. ValidateRequest must pass first, and the raw reply body is returned as the
 * result.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Api;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace Teltetec.Core.Domain.DeltaModule.Api
{
    public class RegisterDeviceApiRequest : ApiRequestBase<string>
    {
        public AudioDevice Device { get; set; }
        public IpLookupInfo IpLookupInfo { get; set; }

        protected override HttpMethod HttpMethod => HttpMethod.Put;

        /// <summary>
        /// Device.Id is placed in the path as is.
        /// </summary>
        protected override string UrlPath => $"v1/user/devices/{Device.Id}";

        protected override string RequestContentType => "application/json";

        /// <summary>
        /// The checks run in order and stop at the first failure, so each call logs at most one
        /// error. For example, a device with no module name never gets its software version
        /// checked.
        /// </summary>
        protected override bool ValidateRequest()
        {
            if (Device == null)
            {
                Infrastructure.Logging.Logger.Error($"{nameof(RegisterDeviceApiRequest)} failed validation: {nameof(Device)} cannot be null");
                return false;
            }
            if (Device.ModuleName == null)
            {
                Infrastructure.Logging.Logger.Error($"{nameof(RegisterDeviceApiRequest)} failed validation: {nameof(Device)}.{nameof(Device.ModuleName)} cannot be null");
                return false;
            }

            if (Device.SoftwareVersion == null)
            {
                Infrastructure.Logging.Logger.Error($"{nameof(RegisterDeviceApiRequest)} failed validation: {nameof(Device)}.{nameof(Device.SoftwareVersion)} cannot be null");
                return false;
            }
            return true;

        }

        /// <summary>
        /// IpLookupInfo is not validated, so it must be set before the body is built. checkin_time
        /// comes from the local clock in UTC.
        /// </summary>
        protected override string BuildRequestBody()
        {
            var data = new
            {
                name = Device.DisplayName,
                external_id = Device.Id,
                type = Device.ModuleName.DisplayName,
                signal_strength = Device.Rssi,
                checkin_time = System.DateTime.UtcNow,
                serial_number = Device.SerialNumber,
                country = IpLookupInfo.Country,
                build_info = new
                {
                    firmware_version = Device.SoftwareVersion
                }
            };
            // The anonymous type's member names become the JSON keys, and build_info becomes a
            // nested object, so renaming a member changes what is sent.
            return JsonConvert.SerializeObject(data, RequestBodySerializationSettings);
        }

        protected override string ParseResponse(ApiResponse<string> response) => response.ResponseBody;

    }
}
