// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.ServiceAuthenticator (web sign-in for music services).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Webkit;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IServiceAuthenticator"/> as a screen with a toolbar and a web view (the app's layout, named through
    /// <see cref="SetResourceIds"/>): the web view opens the service's sign-in page and the screen closes as soon as
    /// the page has navigated to the redirect address, which becomes the answer. Back closes it with no answer (null).
    /// </summary>
    public class ServiceAuthenticator : IServiceAuthenticator
    {
        internal const string RequestExtra = "service_authenticator_request";
        private static readonly ConcurrentDictionary<int, Request> _requests = new ConcurrentDictionary<int, Request>();
        private static int _nextRequest;

        internal static int LayoutId { get; private set; }
        internal static int ToolbarId { get; private set; }
        internal static int NavigationIconId { get; private set; }
        internal static int WebViewId { get; private set; }

        /// <summary>
        /// Names the app's resources for the screen: its layout, the toolbar and web view in it and the toolbar's up
        /// (close) icon (0 for none). <paramref name="progressId"/> names a progress view; the app passes 0 (none) and
        /// this screen shows no progress.
        /// </summary>
        public static void SetResourceIds(int layoutId, int toolbarId, int progressId, int navigationIconId, int webViewId)
        {
            LayoutId = layoutId;
            ToolbarId = toolbarId;
            NavigationIconId = navigationIconId;
            WebViewId = webViewId;
        }

        /// <inheritdoc/>
        public Task<Uri> Authenticate(Uri startUri, Uri redirectUri)
        {
            if (startUri == null || redirectUri == null)
            {
                throw new ArgumentNullException(startUri == null ? nameof(startUri) : nameof(redirectUri));
            }

            int id = Interlocked.Increment(ref _nextRequest);
            var request = new Request(startUri, redirectUri);
            _requests[id] = request;
            UiThread.Run(() =>
            {
                var context = UiThread.CurrentContext;
                var intent = new Intent(context, typeof(ServiceAuthenticatorActivity)).PutExtra(RequestExtra, id);
                if (!(context is Activity))
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                }

                context.StartActivity(intent);
            });
            return request.Answer.Task;
        }

        internal static Request Take(int id) => _requests.TryRemove(id, out var request) ? request : null;

        /// <summary>A sign-in in progress.</summary>
        internal sealed class Request
        {
            public Request(Uri start, Uri redirect)
            {
                Start = start;
                Redirect = redirect;
            }

            public Uri Start { get; }
            public Uri Redirect { get; }
            public TaskCompletionSource<Uri> Answer { get; } = new TaskCompletionSource<Uri>(TaskCreationOptions.RunContinuationsAsynchronously);

            /// <summary>True when the address is the redirect (same scheme, host, port and path start).</summary>
            public bool IsRedirect(string url) =>
                url != null && url.StartsWith(Redirect.GetLeftPart(UriPartial.Path).TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>The sign-in screen of <see cref="ServiceAuthenticator"/>.</summary>
    [Activity(Label = "Sign in")]
    public class ServiceAuthenticatorActivity : AppCompatActivity
    {
        private const long WatchIntervalMillis = 100;
        private readonly Handler _handler = new Handler();
        private ServiceAuthenticator.Request _request;
        private WebView _webView;
        private Action _watch;

        /// <summary>Builds the screen and opens the sign-in page.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _request = ServiceAuthenticator.Take(Intent?.GetIntExtra(ServiceAuthenticator.RequestExtra, 0) ?? 0);
            if (_request == null || ServiceAuthenticator.LayoutId == 0)
            {
                Logger.Warning("ServiceAuthenticator: no sign-in request or no layout set");
                Finish();
                return;
            }

            SetContentView(ServiceAuthenticator.LayoutId);
            var toolbar = FindViewById<Toolbar>(ServiceAuthenticator.ToolbarId);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                if (ServiceAuthenticator.NavigationIconId != 0)
                {
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    SupportActionBar.SetHomeAsUpIndicator(ServiceAuthenticator.NavigationIconId);
                }
            }

            _webView = FindViewById<WebView>(ServiceAuthenticator.WebViewId);
            if (_webView == null)
            {
                Logger.Warning("ServiceAuthenticator: the layout has no web view");
                Close(null);
                return;
            }

            _webView.LoadUrl(_request.Start.AbsoluteUri);
            _watch = WatchAddress;
            _handler.PostDelayed(_watch, WatchIntervalMillis);
        }

        /// <summary>Back cancels the sign-in.</summary>
        public override void OnBackPressed() => Close(null);

        /// <summary>A screen closed any other way cancels the sign-in.</summary>
        protected override void OnDestroy()
        {
            if (_watch != null)
            {
                _handler.RemoveCallbacks(_watch);
            }

            _request?.Answer.TrySetResult(null);
            base.OnDestroy();
        }

        /// <summary>Ends the sign-in when the page has reached the redirect address, else looks again shortly.</summary>
        private void WatchAddress()
        {
            if (_request == null || _request.Answer.Task.IsCompleted)
            {
                return;
            }

            string url = _webView?.Url;
            if (_request.IsRedirect(url))
            {
                Close(new Uri(url));
                return;
            }

            _handler.PostDelayed(_watch, WatchIntervalMillis);
        }

        private void Close(Uri answer)
        {
            _request?.Answer.TrySetResult(answer);
            if (!IsFinishing)
            {
                Finish();
            }
        }
    }
}
