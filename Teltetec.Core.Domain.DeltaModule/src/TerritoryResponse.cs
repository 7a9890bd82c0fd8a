/*
 * Location details for an IP address as plain text and number fields; the property names are
 * snake_case with no mapping attributes, so they carry the field names as they are.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class TerritoryResponse
    {
        public string ip { get; set; }

        public string country_code { get; set; }

        public string country_name { get; set; }

        public string region_code { get; set; }

        public string region_name { get; set; }

        public string city { get; set; }

        public string zip_code { get; set; }

        public string time_zone { get; set; }

        public double latitude { get; set; }

        public double longitude { get; set; }

        public int metro_code { get; set; }
    }
}
