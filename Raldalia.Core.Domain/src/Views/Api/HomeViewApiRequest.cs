/*
 * Requests the home view from a fixed API path and parses the JSON text of the result into a Home,
 * with null as the default response.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Teltetec.Core.Infrastructure.Api;
using Raldalia.Core.Domain.Views.Model;

using Teltetec.Core.Infrastructure.Logging;


namespace Raldalia.Core.Domain.Views.Api
{
    public class HomeViewApiRequest: ApiRequestBase<Home>
    {
        /// <summary>
        /// This is a ugly work around
        /// </summary>
        public static Boolean TestCachingEnabled { get; set; }

        /// <summary>
        /// Caching follows the shared static flag, so setting it changes every instance at once.
        /// </summary>
        public override Boolean Cachable
        {
            get { return TestCachingEnabled; }
        }


        protected override String UrlPath
        {
            get { return String.Format("v1/user/views/home"); }
        }

        public override Home GetDefaultResponse()
        {
            return null;
        }

        protected override Home ParseResponse(ApiResponse<String> response)
        {
            return Home.Parse(response.Result);
        }
    }
}
