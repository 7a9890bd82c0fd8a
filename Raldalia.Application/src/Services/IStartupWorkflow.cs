/*
 * Declares the startup and first-run sequence: initialisation, start, registration and login
 * hooks, guide steps and navigation home.
 */
using System.Threading.Tasks;
namespace Raldalia.Application.Services
{
    public interface IStartupWorkflow
    {
        Task<bool> EnsureInitialised();
        Task OnStart();
        Task OnRegistered();
        Task OnLoggedIn();
        void NavigateToGuide();
        Task GuideStepFinish();
        void SetIsNewUser(bool IsNewUser);
        void NavigateToHome();
    }
}
