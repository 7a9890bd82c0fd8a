using Teltetec.Core.Infrastructure.Api;

namespace Raldalia.Application.Environment
{
	public abstract class ApiConstantsBase :  IApiConstants
	{
		/// <summary>
		/// The cloud's address: the RALDALIA_API_URL setting when given, else the maker's server.
		/// </summary>
		public virtual string BaseApiUrl { get { return System.Environment.GetEnvironmentVariable("RALDALIA_API_URL") ?? "https://api.teltetec.com"; } }
		/// <summary>
		/// Empty by default; derived environments override these to supply real credentials.
		/// </summary>
		public virtual string ClientId { get { return string.Empty; } }
		public virtual string ClientSecret { get { return string.Empty; } }
	}
}
