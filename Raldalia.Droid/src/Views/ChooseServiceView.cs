/*
 * Declares a full-screen activity that is locked to portrait and pairs ChooseServiceViewModel with
 * the chooseservice layout. It adds no logic of its own, so its behaviour comes from the
 * RaldaliaView base and the layout.
 */
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Views.Base;
using Android.OS;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Droid.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Support.V7.Widget;

namespace Raldalia.Droid.Views
{
    /// <summary>
    /// Full-screen portrait screen for choosing a streaming service, driven entirely by bindings.
    /// </summary>
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChooseServiceView : RaldaliaView<ChooseServiceViewModel>
    {
        /// <summary>
        /// The layout id handed to the base decides what this screen shows.
        /// </summary>
        public ChooseServiceView()
            : base(Resource.Layout.chooseservice)
        {}
    }
}
