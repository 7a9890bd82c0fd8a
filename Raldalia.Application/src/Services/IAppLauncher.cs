/*
 * Declares one operation that opens a URI and reports success as a bool.
 */
namespace Raldalia.Application.Services
{
    public interface IAppLauncher
    {
        bool OpenUri(string uri, bool openStoreIfNotFound = false);
    }
}
