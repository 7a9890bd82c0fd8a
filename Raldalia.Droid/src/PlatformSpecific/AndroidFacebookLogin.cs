/*
 * Runs Facebook login on Android and exposes it as a task. Login registers this object as the
 * callback on the shared LoginManager, creates a fresh completion source and starts the login from
 * the current top activity. The host activity must forward its activity results to
 * ProcessActivityResult. That hands them to the same callback manager, which calls OnSuccess,
 * OnCancel or OnError, and each of these completes the pending task. The app id and client token
 * are set in the constructor. The SDK is initialized again before each login and logout.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Platform.Droid.Platform;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using ILoginUI = Teltetec.Core.Domain.Account.Model.FederatedLogin.ILoginUI;

namespace Raldalia.Droid.PlatformSpecific
{
    public class AndroidFacebookLogin : Java.Lang.Object, ILoginUI, IFacebookCallback
    {
        private readonly IMvxAndroidCurrentTopActivity _topActivity;
        /// <summary>
        /// Created lazily and then reused, so registration in Login and result handling in
        /// ProcessActivityResult use the same manager.
        /// </summary>
        private ICallbackManager _callbackManager;
        /// <summary>
        /// Replaced on every Login call. Callbacks that arrive before the first Login find null and
        /// are ignored.
        /// </summary>
        private TaskCompletionSource<FederatedLoginResult> _tcs;

        public AndroidFacebookLogin(IMvxAndroidCurrentTopActivity topActivity)
        {
            _topActivity = topActivity;

            FacebookSdk.ApplicationId = "YOUR_FACEBOOK_APP_ID";
            FacebookSdk.ClientToken = "YOUR_FACEBOOK_CLIENT_TOKEN";
        }

        public string ProviderId => "facebook";

        public ICallbackManager FacebookCallbackManager
        {
            get
            {
                if (_callbackManager == null)
                {
                    _callbackManager = CallbackManagerFactory.Create();
                }

                return _callbackManager;
            }
        }

        public Task<FederatedLoginResult> Login(string[] scopes = null)
        {
            // A null scopes array is passed on to the SDK, but an empty array is rejected with an
            // Error result and no login starts.
            if (scopes != null && scopes.Length == 0)
            {
                Logger.Error("Cannot start Facebook login without any scopes specified");
                return Task.FromResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Error));
            }

            Logger.Debug("Starting Facebook login...");

            FacebookSdk.SdkInitialize(Android.App.Application.Context);

            // Registration must come before the login starts so the SDK's response reaches this
            // object's callbacks.
            LoginManager.Instance.RegisterCallback(FacebookCallbackManager, this);

            _tcs = new TaskCompletionSource<FederatedLoginResult>();

            LoginManager.Instance.LogInWithReadPermissions(_topActivity.Activity, scopes);

            return _tcs.Task;
        }

        public void Logout()
        {
            FacebookSdk.SdkInitialize(Android.App.Application.Context);
            LoginManager.Instance.LogOut();
        }

        public void ProcessActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // The Result enum is cast to its integer code, which is what the callback manager
            // expects. The manager then calls one of the callbacks below.
            FacebookCallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

        void IFacebookCallback.OnSuccess(Java.Lang.Object result)
        {
            var loginResult = result.JavaCast<LoginResult>();

            Logger.Debug("Facebook login complete");

            // TrySetResult ignores a second completion, so a late or repeated callback cannot
            // throw.
            _tcs?.TrySetResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Successful)
            {
                AccessToken = loginResult.AccessToken.Token
            });
        }

        void IFacebookCallback.OnCancel()
        {
            Logger.Debug("Facebook login cancelled");

            _tcs?.TrySetResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Cancelled));
        }

        void IFacebookCallback.OnError(FacebookException loginError)
        {
            Logger.Error($"Facebook login failed: {loginError}");

            // The exception text goes into both the log and ErrorInformation, so callers can show
            // or report it.
            _tcs?.TrySetResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Error)
            {
                ErrorInformation = loginError.ToString()
            });
        }
    }
}
