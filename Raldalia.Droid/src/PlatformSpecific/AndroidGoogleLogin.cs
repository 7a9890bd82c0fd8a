/*
 * Runs Google sign-in on Android through a GoogleApiClient and exposes it as a task. Login first
 * checks Play Services and, if they are unavailable, shows the platform error dialog and returns
 * an Error result marked as handled. Otherwise it builds a new client, connects it and starts the
 * sign-in activity with request code 9001. The host activity must pass its results to
 * ProcessActivityResult, which reads the sign-in result and completes the pending task with the
 * server auth code, a cancellation or an error. Logout builds a fresh client too. The
 * _isLoggingOut flag makes OnConnected sign out once the connection is up, so login and logout
 * share one connection path.
 */
using System.Threading.Tasks;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Platform.Droid.Platform;
using ILoginUI = Teltetec.Core.Domain.Account.Model.FederatedLogin.ILoginUI;

namespace Raldalia.Droid.PlatformSpecific
{
    public class AndroidGoogleLogin : Java.Lang.Object, ILoginUI, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        /// <summary>
        /// The same code is used for the sign-in activity and the Play Services error dialog.
        /// ProcessActivityResult ignores results with any other code.
        /// </summary>
        private const int ActivityRequestCode = 9001;
        private const string ClientId = "YOUR_GOOGLE_SERVER_CLIENT_ID";

        private readonly IMvxAndroidCurrentTopActivity _topActivity;
        private GoogleApiClient _client;
        private TaskCompletionSource<FederatedLoginResult> _tcs;
        /// <summary>
        /// Read in OnConnected to decide whether a new connection should sign the user out.
        /// </summary>
        private bool _isLoggingOut;

        public AndroidGoogleLogin(IMvxAndroidCurrentTopActivity topActivity)
        {
            _topActivity = topActivity;
        }

        public string ProviderId => "google";

        public Task<FederatedLoginResult> Login(string[] scopes = null)
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(_topActivity.Activity);
            if (resultCode != ConnectionResult.Success)
            {
                GoogleApiAvailability.Instance.GetErrorDialog(_topActivity.Activity, resultCode, ActivityRequestCode).Show();
                // IsErrorHandled tells the caller the user has already seen the error dialog.
                return Task.FromResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Error) {IsErrorHandled = true});
            }

            // Cleared before connecting, so the connection made for login does not trigger a
            // sign-out in OnConnected.
            _isLoggingOut = false;
            CreateClient();

            _tcs = new TaskCompletionSource<FederatedLoginResult>();
            _client.Connect();

            // The result comes back through the host activity into ProcessActivityResult, which
            // completes _tcs.
            _topActivity.Activity.StartActivityForResult(Auth.GoogleSignInApi.GetSignInIntent(_client), ActivityRequestCode);

            return _tcs.Task;
        }

        public void Logout()
        {
            // Set before Connect so that OnConnected, which runs after the connection is made,
            // calls SignOut.
            _isLoggingOut = true;
            CreateClient();

            _client.Connect();
        }

        public void ProcessActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            if (requestCode == ActivityRequestCode)
            {
                GoogleSignInResult result = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);

                if (result.IsSuccess)
                {
                    // This is present because CreateClient requests a server auth code for
                    // ClientId. The code is returned rather than a token.
                    var authCode = result.SignInAccount.ServerAuthCode;

                    Logger.Debug("Google login complete");

                    _tcs?.TrySetResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Successful)
                    {
                        AuthCode = authCode
                    });
                }
                else
                {
                    // A cancel is reported when either the activity result or the sign-in status
                    // says so. Every other failure becomes an Error carrying the status message.
                    if (resultCode == Android.App.Result.Canceled || result.Status.IsCanceled)
                    {
                        _tcs?.TrySetResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Cancelled));
                    }
                    else
                    {
                        _tcs?.TrySetResult(new FederatedLoginResult(FederatedLoginResult.ResultType.Error) { ErrorInformation = result.Status.StatusMessage });
                    }
                }
            }
        }

        #region IConnectionCallbacks

        public void OnConnected(Bundle connectionHint)
        {
            Logger.Debug($"GOOGLE: OnConnected {connectionHint}");

            // During a login connection this only logs. Sign-out happens only on a connection made
            // by Logout.
            if (_isLoggingOut)
            {
                Auth.GoogleSignInApi.SignOut(_client);
            }
        }

        public void OnConnectionSuspended(int cause)
        {
            Logger.Debug($"GOOGLE: OnConnectionSuspended {cause}");
        }

        #endregion

        #region IOnConnectionFailedListener

        public void OnConnectionFailed(ConnectionResult result)
        {
            Logger.Debug($"GOOGLE: OnConnectionFailed {result}");
        }

        #endregion

        /// <summary>
        /// Builds a new client each time it is called, replacing _client. The client requests
        /// email, profile and a server auth code for ClientId. The false argument means the code is
        /// not forced to include a refresh token.
        /// </summary>
        private void CreateClient()
        {
            var builder = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn);
            builder = builder.RequestEmail();
            builder = builder.RequestProfile();
            builder = builder.RequestServerAuthCode(ClientId, false);
            var options = builder.Build();

            _client = new GoogleApiClient.Builder(Android.App.Application.Context)
                                 .AddApi(Auth.GOOGLE_SIGN_IN_API, options)
                                 .AddOnConnectionFailedListener(this)
                                 .AddConnectionCallbacks(this)
                                 .Build();
        }
    }
}
