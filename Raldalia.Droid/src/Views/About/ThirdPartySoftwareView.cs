/*
 * Shows the license text in a web view: on each resume the view model's HTML is loaded into the
 * lazily looked-up WebView and its background is made transparent. On API levels below 21 the view
 * is also switched to software rendering.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Webkit;
using Raldalia.Application.ViewModels.About;
using Raldalia.Droid.Views.Base;
using Android.Graphics;

namespace Raldalia.Droid.Views.About
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ThirdPartySoftwareView : RaldaliaView<ThirdPartySoftwareViewModel>
    {
        private WebView _webView;

        public ThirdPartySoftwareView() 
            : base(Resource.Layout.delta_thirdpartysoftware)
        { }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so the HTML is loaded again each time the activity returns to
            // the foreground.
            WebView.LoadData(ViewModel.LoadLicenseTextHtml(), "text/html", "UTF-8");
            WebView.SetBackgroundColor(Color.Transparent);

            if ((int)Android.OS.Build.VERSION.SdkInt < 21)
            {
                WebView.SetLayerType(LayerType.Software, null);
            }
        }
        
        protected WebView WebView
        {
            get { return _webView ?? (_webView = FindViewById<WebView>(Resource.Id.delta_thirdpartysoftware_webview)); }
        }
    }
}
