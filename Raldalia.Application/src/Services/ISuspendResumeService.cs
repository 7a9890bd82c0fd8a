/*
 * Declares paired hooks for suspending and resuming the application.
 */
namespace Raldalia.Application.Services
{
    public interface ISuspendResumeService
    {
        void OnSuspend();
        void OnResume();
    }
}
