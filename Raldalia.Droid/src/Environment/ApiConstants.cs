/*
 * Supplies the Android app's API client id and secret by overriding the shared constants base
 * class.
 */
using Raldalia.Application.Environment;

namespace Raldalia.Droid.Environment
{
    public class ApiConstants : ApiConstantsBase
    {
        public override string ClientId { get; } = "YOUR_API_CLIENT_ID";

        public override string ClientSecret { get; } = "YOUR_API_CLIENT_SECRET";
    }
}
