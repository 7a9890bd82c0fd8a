/*
 * Requests an artist view from the API, building the path from the artist id plus an optional page
 * size, and parses the returned JSON text through ArtistDetails.Parse, with null as the default
 * response.
 */
using System;

using Teltetec.Core.Infrastructure.Api;
using Raldalia.Core.Domain.Views.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Raldalia.Core.Domain.Views.Api
{
    public class ArtistViewApiRequest: ApiRequestBase<ArtistDetails>
    {
        public int? ItemsPerPage { get; set; }
        public string Id { get; set; }

        protected override String UrlPath
        {
            get { return String.Format("v1/user/views/artist/?id={0}{1}", Id, PagingParam); }
        }

        string PagingParam
        {
            get
            {
                // For example, ItemsPerPage 20 adds "&itemsperpage=20" to the query, while null
                // adds nothing.
                if (ItemsPerPage != null) {
                    return String.Format("&itemsperpage={0}", ItemsPerPage);
                }
                return String.Empty;
            }
        }

        

        public override ArtistDetails GetDefaultResponse()
        {
            return null;
        }




        protected override ArtistDetails ParseResponse(ApiResponse<String> response)
        {
            return ArtistDetails.Parse(response.Result);
        }
    }
}
