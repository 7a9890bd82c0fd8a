/*
 * Holds one firmware check result: the version, download link and MD5 map from named JSON fields,
 * while CheckTime, DeviceId and DeviceName carry no JSON name attribute.
 */
using System;
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
    public class FirmwareCheckResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("downloadurl")]
        public string UpdateUri { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        public DateTimeOffset CheckTime { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }
    }
}
