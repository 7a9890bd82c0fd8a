// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.UserInfo.
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// The signed-in user's account details, as returned by GET v1/user.
    /// </summary>
    public class UserInfo
    {
        /// <summary>The account id.</summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>First name, may be null.</summary>
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        /// <summary>Last name, may be null.</summary>
        [JsonProperty("last_name")]
        public string LastName { get; set; }

        /// <summary>E-mail address; null for mobile-only accounts.</summary>
        [JsonProperty("email")]
        public string EmailAddress { get; set; }

        /// <summary>Mobile number with dialling code; null for e-mail-only accounts.</summary>
        [JsonProperty("mobile_number")]
        public string MobileNumber { get; set; }

        /// <summary>Profile image URI; updated locally after a new photo is uploaded.</summary>
        [JsonProperty("image_uri")]
        public string ImageUri { get; set; }
    }
}
