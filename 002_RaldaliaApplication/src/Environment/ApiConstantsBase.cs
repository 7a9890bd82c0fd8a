using Teltetec.Core.Infrastructure.Api;

namespace Raldalia.Application.Environment
{
	public abstract class ApiConstantsBase :  IApiConstants
	{
		public virtual string BaseApiUrl { get { return "https://api.teltetec.com"; } }
		/// <summary>
		/// Empty by default; derived environments override these to supply real credentials.
		/// </summary>
		public virtual string ClientId { get { return string.Empty; } }
		public virtual string ClientSecret { get { return string.Empty; } }
	}
}
