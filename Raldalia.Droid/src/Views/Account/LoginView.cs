/*
 * Login activity that lays out the federated provider list horizontally once in OnCreate and
 * rebuilds the terms text with tappable links on every resume. It forwards activity results to the
 * active federated login object, chosen by its provider id. The nested URLSpan subclass draws
 * those links without an underline, in the text view's own colour and a cached typeface.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Raldalia.Application.ViewModels.Account;
using Raldalia.Droid.Views.Base;
using Android.Support.V7.Widget;
using Android.Content;
using System.Collections.Generic;
using Raldalia.Core.Domain.Strings;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Support;
using Android.Text.Method;
using Android.Text.Style;
using Android.Graphics;
using Android.Text;
using Android.Support.V7.App;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Raldalia.Droid.PlatformSpecific;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Account
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginView : RaldaliaView<LoginViewModel>
    {
        private EnhancedTextView _termsText;
        private MvxRecyclerView _federatedProviders;

        public LoginView() 
            : base(Resource.Layout.delta_login)
        {}

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

         	// Uses a horizontal, non-reversed layout manager; the recycler view needs one before
         	// it can show any provider.
         	FederatedProviders.SetLayoutManager(new LinearLayoutManager(BaseContext, LinearLayoutManager.Horizontal, false));


        }

        protected override void OnResume()
        {
            base.OnResume();

            // Filled by Linkify; each key is used as a link URL and each value as its [start, end]
            // character range in the returned text.
            Dictionary<string, int[]> links = null;
            var linkText = new SpannableString(StringUtilities.Linkify(string.Format(Translation.register_termsandconditions, ViewModel.TermsUrl, ViewModel.PrivacyUrl), out links));

            foreach (var link  in links)
            {
                // ExclusiveExclusive keeps text inserted at either edge of a range out of the
                // link. The colour is read from the view's default text colour at this point.
                linkText.SetSpan(new CustomURLSpan(link.Key, new Color(TermsText.TextColors.DefaultColor)), link.Value[0], link.Value[1], SpanTypes.ExclusiveExclusive);
            }

            TermsText.SetText(linkText, TextView.BufferType.Normal);
            // LinkMovementMethod is what makes the spans respond to taps.
            TermsText.MovementMethod = LinkMovementMethod.Instance;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The provider id string selects which login type's ProcessActivityResult receives the
            // request code, result code and intent. Any other id, or no active login, leaves the
            // result unhandled here.
            var activeLogin = ViewModel.ActiveLoginUI;
            if (activeLogin?.ProviderId == "facebook")
            {
                ((activeLogin as AndroidFacebookLogin))?.ProcessActivityResult(requestCode, resultCode, data);
            }
            else if (activeLogin?.ProviderId == "google")
            {
                (activeLogin as AndroidGoogleLogin).ProcessActivityResult(requestCode, resultCode, data);
            }
        }

        protected EnhancedTextView TermsText
        {
            get { return _termsText ?? (_termsText = FindViewById<EnhancedTextView>(Resource.Id.delta_login_termsText)); }
        }

        protected MvxRecyclerView FederatedProviders
        {
            get { return _federatedProviders ?? (_federatedProviders = FindViewById<MvxRecyclerView>(Resource.Id.federatedProviders)); }
        }

        class CustomURLSpan : URLSpan
        {
            private Color _colour;
            public CustomURLSpan(string url, Color colour) : base(url)
            {
                _colour = colour;
            }

            public override void UpdateDrawState(TextPaint ds)
            {
                base.UpdateDrawState(ds);
                ds.UnderlineText = false;
                ds.Color = _colour;
                ds.SetTypeface(TypefaceCache.Get("Roboto-Regular.ttf"));
            }
        }
    }
}
