/*
 * Speaker-choosing popup activity that inflates its layout through the base view type and exposes
 * the popup title text view.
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

namespace Raldalia.Droid.Views
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChooseSpeakerPopupView :  RaldaliaView<ChooseSpeakerPopupViewModel>
    {
        private TextView _title;

        public ChooseSpeakerPopupView()
            : base(Resource.Layout.choosespeakerpopup)
        { }
        
        /// <summary>
        /// Looked up by id on first access and cached in the field, so later reads skip
        /// FindViewById. A null result is not kept, so the lookup is retried on the next read.
        /// </summary>
        protected TextView TitleLabel
        {
            get { return _title ?? (_title = FindViewById<TextView>(Resource.Id.popup_title)); }
        }
    }
}
