/*
 * Requests IP-based lookup info with caching turned on, using a 60-minute refresh period and a
 * one-day expiry. Client authentication is supported, and the JSON body is deserialized directly
 * into IpLookupInfo.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Json;
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.DeltaModule.Api
{
    public class IpMapApiRequest : ApiRequestBase<IpLookupInfo>
    {
        public override bool Cachable => true;

        public override int CacheRefreshPeriodInMinutes => 60;

        public override int CacheExpiryInDays => 1;

        protected override bool IsClientAuthenticationSupported => true;

        protected override string UrlPath => "v1/ipmap/";

        protected override IpLookupInfo ParseResponse(ApiResponse<string> response) => JsonConvert.DeserializeObject<IpLookupInfo>(response.Result);

    }
}
