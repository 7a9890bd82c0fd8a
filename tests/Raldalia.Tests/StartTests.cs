using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The start, as the README runs it: stubs/Android.Host starts the app (MainApplication, SplashScreen → Setup →
    /// AppStartupView → StartupNavigationWorkflow.OnStart) against the cloud stand-in, and the start routes by the
    /// stored sign-in.
    /// </summary>
    [Collection("App")]
    public sealed class StartTests
    {
        private readonly CloudServer _cloud;

        public StartTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void SignedOutTheAppStartsOnTheLoginScreenWithEmailAndPassword()
        {
            using var app = AppSession.Start(_cloud);

            string screen = app.Until(s => s.Contains("== LoginView"));

            Assert.Matches(@"(?m)^\s*email EditText .*hint ""Email\.""", screen);
            Assert.Matches(@"(?m)^\s*password EditText .*hint ""Password\.""", screen);
        }

        [Fact]
        public void SigningInWithARegisteredAccountShowsHome()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);

            using var app = AppSession.SignedIn(_cloud, email);

            Assert.Contains("== MainContainerView", app.Screen);
        }
    }
}
