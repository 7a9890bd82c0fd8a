/*
 * Remote speaker popup activity that, on each resume, schedules the view model's playback check.
 * It also turns the link text view into a single tappable link to a fixed URL, using a nested
 * URLSpan subclass styled the same way as the login screen's.
 */
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.ChooseSpeaker;
using Raldalia.Droid.Views.Base;
using MvvmCross.Platform;
using MvvmCross.Platform.WeakSubscription;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Droid.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Support.V7.Widget;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.DroidHelpers.Support;
using Android.OS;
using Raldalia.Core.Domain.Strings;
using Android.Text;
using Android.Graphics;
using Android.Text.Method;
using Android.Text.Style;
namespace Raldalia.Droid.Views
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChooseRemoteSpeakerPopupView : RaldaliaView<ChooseRemoteSpeakerPopupViewModel>
    {
        private TextView _title;
        private TextView _linkText;

        protected TextView TitleLabel
        {
            get { return _title ?? (_title = FindViewById<TextView>(Resource.Id.popup_title)); }
        }

        protected TextView LinkText
        {
            get { return _linkText ?? (_linkText = FindViewById<TextView>(Resource.Id.remote_speaker_link)); }
        }

        public ChooseRemoteSpeakerPopupView()
            : base(Resource.Layout.chooseremotespeakerpopup)
        { }

        protected override void OnResume()
        {
            string link = "https://spotify.com/connect";

            // A Handler created this way is bound to the looper of the thread running OnResume, so
            // CheckLauncherPlayback runs on that thread about 500 ms later. A new post is made on
            // every resume.
            Handler handler = new Handler();
            handler.PostDelayed(ViewModel.CheckLauncherPlayback, 500);

            string helpHTMLString = "&lt; a href='" + link + "'&gt;"+Translation.choosespeaker_not_found_spotifyconnect_link + "&lt;/a&gt;";
            // The whole translated label becomes the link: the span runs from 0 to the label's
            // length, so a 12-character label gives the range 0 to 12.
            SpannableString s = new SpannableString(Translation.choosespeaker_not_found_spotifyconnect_link);
            s.SetSpan(new CustomURLSpan(link, new Color(LinkText.TextColors.DefaultColor)), 0, Translation.choosespeaker_not_found_spotifyconnect_link.Length, SpanTypes.ExclusiveExclusive);
            LinkText.SetText(s, TextView.BufferType.Normal);
            LinkText.MovementMethod = LinkMovementMethod.Instance;
            base.OnResume();

        }

        class CustomURLSpan : URLSpan
        {
            private Color _colour;
            public CustomURLSpan(string url, Color colour) : base(url)
            {
                _colour = colour;
            }

            /// <summary>
            /// Applies the base drawing state first, then turns off the underline and overrides the
            /// colour and typeface with the stored colour and the cached font.
            /// </summary>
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
