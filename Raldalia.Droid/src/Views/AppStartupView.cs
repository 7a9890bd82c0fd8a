/*
 * Portrait-only startup activity bound to AppStartupViewModel that inflates the AppStartupView
 * layout. It is not kept in the back stack. The image view is found on first access and cached.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels;
using MvvmCross.Binding.BindingContext;
using Android.Content.Res;
using Raldalia.Droid.Styles;
using Resource = Raldalia.Droid.Resource;

namespace Raldalia.Droid.Views
{
    [Activity(Theme = "@style/Themes.AppStartup", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AppStartupView : TeltetecViewBase<AppStartupViewModel>
    {
        public AppStartupView() : base(Resource.Layout.AppStartupView)
        {
        }

        /// <summary>
        /// Looks up the view on first access and caches it. Lookups before the layout is inflated
        /// return null and are not cached.
        /// </summary>
        protected Android.Widget.ImageView Image => _imageView ?? (_imageView = FindViewById<Android.Widget.ImageView>(Resource.Id.imageId));

        private Android.Widget.Spinner _progress;

        private Android.Widget.ImageView _imageView;
    }
}
