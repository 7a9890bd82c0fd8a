// Plain stand-in for the Facebook and Google sign-in SDKs: their sign-in screens are answered from AndroidHost.Answers (the Android host cannot run here).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Facebook
{
    /// <summary>SDK set-up.</summary>
    public static class FacebookSdk
    {
        /// <summary>The app id.</summary>
        public static string ApplicationId { get; set; }
        /// <summary>The client token.</summary>
        public static string ClientToken { get; set; }
        /// <summary>Whether SdkInitialize ran.</summary>
        public static bool IsInitialized { get; private set; }
        /// <summary>Initialises the SDK.</summary>
        public static void SdkInitialize(Context context) => IsInitialized = true;
    }

    /// <summary>Routes activity results to SDK callbacks.</summary>
    public interface ICallbackManager
    {
        /// <summary>Handles a result; true when it was for the SDK.</summary>
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    /// <summary>Makes callback managers.</summary>
    public static class CallbackManagerFactory
    {
        /// <summary>A new callback manager.</summary>
        public static ICallbackManager Create() => new CallbackManager();
    }

    internal sealed class CallbackManager : ICallbackManager
    {
        internal readonly Dictionary<int, Action<int, Intent>> Callbacks = new Dictionary<int, Action<int, Intent>>();
        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (!Callbacks.TryGetValue(requestCode, out var callback))
            {
                return false;
            }
            callback(resultCode, data);
            return true;
        }
    }

    /// <summary>Receives an SDK operation's outcome.</summary>
    public interface IFacebookCallback : IJavaObject
    {
        /// <summary>Succeeded with a result (a LoginResult for logins).</summary>
        void OnSuccess(Java.Lang.Object result);
        /// <summary>Cancelled.</summary>
        void OnCancel();
        /// <summary>Failed.</summary>
        void OnError(FacebookException error);
    }

    /// <summary>An SDK error.</summary>
    public class FacebookException : Java.Lang.RuntimeException
    {
        /// <summary>Creates the error.</summary>
        public FacebookException(string message) : base(message) { }
        /// <inheritdoc/>
        public override string ToString() => "{FacebookException: " + Message + "}";
    }

    /// <summary>A user access token.</summary>
    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(string token) { Token = token; }
        /// <summary>The token.</summary>
        public string Token { get; }
        /// <summary>The signed-in user's token (null when logged out).</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }
    }
}

namespace Xamarin.Facebook.Login
{
    /// <summary>Logs in with Facebook: the login screen is answered from AndroidHost.Answers ("ok &lt;token&gt;", "cancel", "error &lt;message&gt;").</summary>
    public class LoginManager : Java.Lang.Object
    {
        /// <summary>Request code of the login screen.</summary>
        public const int RequestCode = 64206;
        private LoginManager() { }
        /// <summary>The login manager.</summary>
        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>Routes login results arriving through the callback manager to a callback.</summary>
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).Callbacks[RequestCode] = (resultCode, data) =>
            {
                string payload = data?.GetStringExtra("payload");
                if (resultCode == (int)Result.Ok)
                {
                    AccessToken.CurrentAccessToken = new AccessToken(payload);
                    callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
                }
                else if (resultCode == (int)Result.Canceled)
                {
                    callback.OnCancel();
                }
                else
                {
                    callback.OnError(new FacebookException(payload));
                }
            };
        }

        /// <summary>Opens the login screen for the activity; its result comes back through OnActivityResult.</summary>
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            if (!FacebookSdk.IsInitialized)
            {
                throw new FacebookException("The SDK has not been initialized, make sure to call FacebookSdk.SdkInitialize() first.");
            }
            var intent = new Intent("com.facebook.FacebookActivity");
            intent.PutExtra("permissions", string.Join(",", permissions ?? new string[0]));
            intent.ExternalResult = () =>
            {
                var (result, payload) = AndroidHost.TakeAnswer();
                return Tuple.Create(result, new Intent().PutExtra("payload", payload));
            };
            activity.StartActivityForResult(intent, RequestCode);
        }

        /// <summary>Logs out.</summary>
        public void LogOut() => AccessToken.CurrentAccessToken = null;
    }

    /// <summary>The result of a successful login.</summary>
    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken token) { AccessToken = token; }
        /// <summary>The new token.</summary>
        public AccessToken AccessToken { get; }
    }
}

namespace Android.Gms.Common
{
    /// <summary>Checks Google Play services: available unless RALDALIA_PLAY_SERVICES holds an error code (e.g. 1 = missing).</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        private GoogleApiAvailability() { }
        /// <summary>The checker.</summary>
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>ConnectionResult.Success or an error code.</summary>
        public int IsGooglePlayServicesAvailable(Context context) =>
            int.TryParse(Environment.GetEnvironmentVariable("RALDALIA_PLAY_SERVICES"), out var code) ? code : ConnectionResult.Success;
        /// <summary>A dialog explaining the error.</summary>
        public Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode) =>
            new AlertDialog.Builder(activity).SetTitle("Google Play services").SetMessage($"Google Play services is not available (error {errorCode}).").SetPositiveButton("OK", null).Create();
    }

    /// <summary>A connection outcome.</summary>
    public class ConnectionResult : Java.Lang.Object
    {
        /// <summary>Success.</summary>
        public const int Success = 0;
        /// <summary>Creates the outcome.</summary>
        public ConnectionResult(int errorCode) { ErrorCode = errorCode; }
        /// <summary>The code.</summary>
        public int ErrorCode { get; }
        /// <inheritdoc/>
        public override string ToString() => $"ConnectionResult{{statusCode={ErrorCode}}}";
    }
}

namespace Android.Gms.Common.Apis
{
    /// <summary>An API of Play services.</summary>
    public class Api : Java.Lang.Object
    {
        internal Api(string name) { Name = name; }
        /// <summary>The API name.</summary>
        public string Name { get; }
        /// <summary>Options of an API.</summary>
        public interface IApiOptionsHasOptions : IJavaObject { }
    }

    /// <summary>A status.</summary>
    public class Statuses : Java.Lang.Object
    {
        internal Statuses(int code, string message) { StatusCode = code; StatusMessage = message; }
        /// <summary>The code (0 success, 12501 cancelled).</summary>
        public int StatusCode { get; }
        /// <summary>The message.</summary>
        public string StatusMessage { get; }
        /// <summary>Whether it succeeded.</summary>
        public bool IsSuccess => StatusCode == 0;
        /// <summary>Whether the user cancelled.</summary>
        public bool IsCanceled => StatusCode == 12501;
    }

    /// <summary>A pending API call result.</summary>
    public class PendingResult : Java.Lang.Object
    {
        internal PendingResult(Statuses status) { Status = status; }
        /// <summary>The status.</summary>
        public Statuses Status { get; }
    }

    /// <summary>A client of Play services APIs; Connect reports OnConnected on the UI loop.</summary>
    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly List<IConnectionCallbacks> _callbacks;
        private GoogleApiClient(List<IConnectionCallbacks> callbacks, Api.IApiOptionsHasOptions options) { _callbacks = callbacks; Options = options; }

        internal Api.IApiOptionsHasOptions Options { get; }
        /// <summary>Whether connected.</summary>
        public bool IsConnected { get; private set; }
        /// <summary>Connects (the stand-in service is always reachable).</summary>
        public void Connect() => Looper.MainLooper.Post(() =>
        {
            IsConnected = true;
            _callbacks.ForEach(c => c.OnConnected(null));
        });
        /// <summary>Disconnects.</summary>
        public void Disconnect() => IsConnected = false;

        /// <summary>Builds clients.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();
            private Api.IApiOptionsHasOptions _options;
            /// <summary>A builder.</summary>
            public Builder(Context context) { }
            /// <summary>Adds an API with options.</summary>
            public Builder AddApi(Api api, Api.IApiOptionsHasOptions options) { _options = options; return this; }
            /// <summary>Adds a failure listener.</summary>
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;
            /// <summary>Adds connection callbacks.</summary>
            public Builder AddConnectionCallbacks(IConnectionCallbacks callbacks) { _callbacks.Add(callbacks); return this; }
            /// <summary>The client.</summary>
            public GoogleApiClient Build() => new GoogleApiClient(_callbacks, _options);
        }

        /// <summary>Connection callbacks.</summary>
        public interface IConnectionCallbacks : IJavaObject
        {
            /// <summary>Connected.</summary>
            void OnConnected(Bundle connectionHint);
            /// <summary>Suspended.</summary>
            void OnConnectionSuspended(int cause);
        }

        /// <summary>Connection failure listener.</summary>
        public interface IOnConnectionFailedListener : IJavaObject
        {
            /// <summary>Failed.</summary>
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }
    }
}

namespace Android.Gms.Auth.Api
{
    /// <summary>Entry points of the sign-in APIs.</summary>
    public static class Auth
    {
        /// <summary>The Google sign-in API.</summary>
        public static SignIn.IGoogleSignInApi GoogleSignInApi { get; } = new SignIn.GoogleSignInApi();
        /// <summary>The API token for GoogleApiClient.Builder.AddApi.</summary>
        public static Android.Gms.Common.Apis.Api GOOGLE_SIGN_IN_API { get; } = new Android.Gms.Common.Apis.Api("Auth.GOOGLE_SIGN_IN_API");
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    using Android.Gms.Common.Apis;

    /// <summary>Google sign-in: the sign-in screen is answered from AndroidHost.Answers ("ok &lt;auth code&gt;", "cancel", "error &lt;message&gt;").</summary>
    public interface IGoogleSignInApi
    {
        /// <summary>The intent of the sign-in screen.</summary>
        Intent GetSignInIntent(GoogleApiClient client);
        /// <summary>Reads the sign-in screen's result.</summary>
        GoogleSignInResult GetSignInResultFromIntent(Intent data);
        /// <summary>Signs out.</summary>
        PendingResult SignOut(GoogleApiClient client);
    }

    internal sealed class GoogleSignInApi : IGoogleSignInApi
    {
        public Intent GetSignInIntent(GoogleApiClient client)
        {
            var options = client.Options as GoogleSignInOptions;
            return new Intent("com.google.android.gms.auth.GOOGLE_SIGN_IN")
            {
                ExternalResult = () =>
                {
                    var (result, payload) = AndroidHost.TakeAnswer();
                    int code = result == Result.Ok ? 0 : result == Result.Canceled ? 12501 : 8;
                    return Tuple.Create(result == Result.Ok ? Result.Ok : Result.Canceled,
                        new Intent().PutExtra("status", code).PutExtra("payload", payload).PutExtra("serverAuth", options?.ServerClientId != null));
                },
            };
        }

        public GoogleSignInResult GetSignInResultFromIntent(Intent data)
        {
            int code = data?.GetIntExtra("status", 8) ?? 8;
            string payload = data?.GetStringExtra("payload");
            var account = code == 0 ? new GoogleSignInAccount(data.GetBooleanExtra("serverAuth", false) ? payload : null) : null;
            return new GoogleSignInResult(account, new Statuses(code, code == 0 ? "Success" : code == 12501 ? "Sign in cancelled" : payload ?? "Internal error"));
        }

        public PendingResult SignOut(GoogleApiClient client) => new PendingResult(new Statuses(0, "Success"));
    }

    /// <summary>What sign-in asks for.</summary>
    public class GoogleSignInOptions : Java.Lang.Object, Api.IApiOptionsHasOptions
    {
        /// <summary>Default sign-in (user id and basic profile).</summary>
        public static GoogleSignInOptions DefaultSignIn { get; } = new GoogleSignInOptions();
        /// <summary>Whether the e-mail is asked for.</summary>
        public bool Email { get; private set; }
        /// <summary>Whether the profile is asked for.</summary>
        public bool Profile { get; private set; }
        /// <summary>The server client id a server auth code is asked for (null: none).</summary>
        public string ServerClientId { get; private set; }

        /// <summary>Builds options.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly GoogleSignInOptions _options;
            /// <summary>Starts from existing options.</summary>
            public Builder(GoogleSignInOptions options) { _options = (GoogleSignInOptions)options.MemberwiseClone(); }
            /// <summary>Asks for the e-mail.</summary>
            public Builder RequestEmail() { _options.Email = true; return this; }
            /// <summary>Asks for the profile.</summary>
            public Builder RequestProfile() { _options.Profile = true; return this; }
            /// <summary>Asks for a server auth code.</summary>
            public Builder RequestServerAuthCode(string serverClientId, bool forceCodeForRefreshToken) { _options.ServerClientId = serverClientId; return this; }
            /// <summary>The options.</summary>
            public GoogleSignInOptions Build() => _options;
        }
    }

    /// <summary>The outcome of sign-in.</summary>
    public class GoogleSignInResult : Java.Lang.Object
    {
        internal GoogleSignInResult(GoogleSignInAccount account, Statuses status) { SignInAccount = account; Status = status; }
        /// <summary>Whether it succeeded.</summary>
        public bool IsSuccess => Status.IsSuccess;
        /// <summary>The account (null on failure).</summary>
        public GoogleSignInAccount SignInAccount { get; }
        /// <summary>The status.</summary>
        public Statuses Status { get; }
    }

    /// <summary>A signed-in account.</summary>
    public class GoogleSignInAccount : Java.Lang.Object
    {
        internal GoogleSignInAccount(string serverAuthCode) { ServerAuthCode = serverAuthCode; }
        /// <summary>The server auth code (when asked for).</summary>
        public string ServerAuthCode { get; }
    }
}
