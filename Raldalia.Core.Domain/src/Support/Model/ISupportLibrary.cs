/*
 * Fetches SupportDocumentation asynchronously, with a cacheOnly flag passed by the caller.
 */
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Support.Model
{
	public interface ISupportLibrary
	{
		Task<SupportDocumentation> GetDocumentation(bool cacheOnly);
	}
}
