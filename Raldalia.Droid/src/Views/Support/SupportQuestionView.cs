/*
 * Declares a full-screen activity that is locked to portrait for SupportQuestionViewModel. It
 * holds no logic beyond passing its layout to the RaldaliaView base.
 */
using Android.App;
using Android.Content.PM;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Support;
using Raldalia.Application.ViewModels.Support;
using Raldalia.Droid.Controls;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Support
{
    /// <summary>
    /// Full-screen portrait screen showing one support answer through bindings.
    /// </summary>
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SupportQuestionView : RaldaliaView<SupportQuestionViewModel>
    {
        /// <summary>
        /// Only the layout id is supplied here; the generic argument on the base fixes the view
        /// model type.
        /// </summary>
        public SupportQuestionView()
            : base(Resource.Layout.delta_support_question_view)
        { }
    }
}
