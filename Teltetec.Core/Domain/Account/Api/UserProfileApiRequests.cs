// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.GetUserProfilesApiRequest,
// CreateUserProfileApiRequest, UpdateUserProfileApiRequest and DeleteUserProfileApiRequest.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Lists the signed-in user's listener profiles (personas).
    /// </summary>
    public class GetUserProfilesApiRequest : ApiRequestBase<List<Persona>>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/user/profiles";

        /// <summary>Reads <c>{"profiles": [Persona]}</c>.</summary>
        protected override List<Persona> ParseResponse(ApiResponse<string> response)
        {
            return JObject.Parse(response.Result)["profiles"]?.ToObject<List<Persona>>() ?? new List<Persona>();
        }
    }

    /// <summary>
    /// Creates a listener profile and returns it.
    /// </summary>
    public class CreateUserProfileApiRequest : ApiRequestBase<Persona>
    {
        /// <summary>First name of the new profile.</summary>
        public string FirstName { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user/profiles";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { first_name = FirstName }, RequestBodySerializationSettings);
        }

        /// <inheritdoc />
        protected override Persona ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<Persona>(response.Result);
        }
    }

    /// <summary>
    /// Renames a listener profile.
    /// </summary>
    public class UpdateUserProfileApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The profile's id.</summary>
        public string ProfileId { get; set; }

        /// <summary>New first name.</summary>
        public string FirstName { get; set; }

        /// <summary>New last name, may be null.</summary>
        public string LastName { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => $"v1/user/profiles/{Uri.EscapeDataString(ProfileId)}";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Put;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ProfileId);

        /// <summary>Both names are sent; a null last name clears it.</summary>
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { first_name = FirstName, last_name = LastName });
        }

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }

    /// <summary>
    /// Deletes a listener profile.
    /// </summary>
    public class DeleteUserProfileApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The profile's id.</summary>
        public string ProfileId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => $"v1/user/profiles/{Uri.EscapeDataString(ProfileId)}";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Delete;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ProfileId);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }
}
