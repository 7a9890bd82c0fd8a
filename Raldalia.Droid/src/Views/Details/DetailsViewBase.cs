/*
 * Shared base for the details activities. It sets up the toolbar once the activity is created.
 * While resumed, it fades a blurred header image and the toolbar title in as the app bar
 * collapses. Unless a subclass opts out, it also tints both header images with a colour drawn from
 * the loaded picture. Event handlers are attached in OnResume and detached in OnPause, so each is
 * attached once per resume, and subclasses assign their recycler adapter after calling
 * base.OnCreate.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System;

namespace Raldalia.Droid.Views.Details
{
    public class DetailsViewBase<T> : RaldaliaView<T> where T : DetailsViewModelBase
    {
        private ColorDrawable _overlay;
        private TextView _toolbarTitle;
        /// <summary>
        /// Each view property looks up its view on first use and caches it in the matching field
        /// below.
        /// </summary>
        protected EnhancedImageView BlurredImage => _blurredImage ?? (_blurredImage = FindViewById<EnhancedImageView>(Resource.Id.blurredImage));
        protected AppBarLayout AppBar => _appBar ?? (_appBar = FindViewById<AppBarLayout>(Resource.Id.appbar));
        protected CollapsingToolbarLayout CollapsingLayout => _collapsingLayout ?? (_collapsingLayout = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsingLayout));
        protected EnhancedImageView HeaderImage => _headerImage ?? (_headerImage = FindViewById<EnhancedImageView>(Resource.Id.headerImage));
        protected MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recyclerView));
        private EnhancedImageView _blurredImage;
        private AppBarLayout _appBar;
        private CollapsingToolbarLayout _collapsingLayout;
        private EnhancedImageView _headerImage;
        private MvxRecyclerView _recycler;

        protected override View MiniPlayerAdjustingView => Recycler;
        /// <summary>
        /// Subclasses return false to skip the picture-based overlay; the header load event is then
        /// never subscribed.
        /// </summary>
        protected virtual bool ApplyHeaderColourOverlay => true;
        public DetailsViewBase(int layoutId) : base(layoutId)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            UpdateToolbar();
        }

        protected override void OnResume()
        {
            if (AppBar != null)
                AppBar.OffsetChanged += Appbar_OffsetChanged;

            if (ApplyHeaderColourOverlay)
                HeaderImage.SuccessLoad += OnHeaderImageChanged;

            var handler = new Handler();

            // Half a second after resuming, the view model's launcher playback check runs on this
            // thread's looper.
            handler.PostDelayed(ViewModel.CheckLauncherPlayback, 500);

            base.OnResume();

        }
        protected override void OnPause()
        {
            base.OnPause();

            if (AppBar != null)
                AppBar.OffsetChanged -= Appbar_OffsetChanged;

            if (ApplyHeaderColourOverlay)
                HeaderImage.SuccessLoad -= OnHeaderImageChanged;
        }

        protected void UpdateToolbar()
        {
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);

                // A single space is used when the view model has no title.
                SupportActionBar.Title = ViewModel.Title ?? " ";
                SupportActionBar.SetDisplayShowHomeEnabled(true);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                toolbar.ChangeFont("Roboto-Thin.ttf");
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_24dp);

                // The collapsing layout's own title is turned off so that only the toolbar title
                // shows, and that is the title the offset handler fades.
                if (CollapsingLayout != null)
                    CollapsingLayout.TitleEnabled = false;

                var childCount = toolbar.ChildCount;

                // The last TextView child of the toolbar is the one kept. Appbar_OffsetChanged
                // sets its alpha without a null check, so the toolbar must contain one.
                for (int i = 0; i < childCount; i++)
                {
                    var child = toolbar.GetChildAt(i);

                    if (child is TextView)
                    {
                        _toolbarTitle = (TextView)child;
                    }
                }
            }
        }

        private void OnHeaderImageChanged(object sender, EventArgs e)
        {
            var bitmapDrawable = HeaderImage.Drawable as BitmapDrawable;

            if (ApplyHeaderColourOverlay)
            {
                // Only a bitmap header with a known image URI is tinted; any other drawable leaves
                // the current overlay in place.
                if (bitmapDrawable?.Bitmap != null && ViewModel.ImageUri != null)
                {
                    var p = Palette.From(bitmapDrawable.Bitmap).Generate();
                    // A dominant colour of 0 equals the default passed in, meaning no swatch was
                    // found, so the fallback colour resource is used instead.
                    Color col = new Color(p.GetDominantColor(0));

                    if (col == 0)
                        col = new Color(ContextCompat.GetColor(Application.ApplicationContext, Resource.Color.dyna_red));

                    float[] hsv = new float[3];
                    Color.ColorToHSV(col, hsv);

                    // Saturation is raised by half, then brightness is pushed toward the middle:
                    // 0.2 doubles to 0.4, 0.9 drops to 0.675, and values in between stay as they
                    // are.
                    hsv[1] *= 1.5f;

                    if (hsv[2] < 0.25)
                    {
                        hsv[2] *= 2;
                    }

                    if (hsv[2] > 0.8)
                    {
                        hsv[2] *= 0.75f;
                    }

                    col = Color.HSVToColor(hsv);
                    // Alpha 102 out of 255 makes the overlay about 40 percent opaque, and the same
                    // drawable tints both images.
                    col.A = 102;

                    _overlay = new ColorDrawable(col);
                    HeaderImage.SetForeground(_overlay);
                    BlurredImage.SetForeground(_overlay);
                }
            }


        }

        private void Appbar_OffsetChanged(object sender, AppBarLayout.OffsetChangedEventArgs e)
        {
            // VerticalOffset is 0 with the bar expanded and grows in magnitude as the bar
            // collapses. Past DpToPixels(100), alpha rises linearly over a further DpToPixels(20):
            // an offset of 110 dp gives 0.5 and 120 dp gives 1.
            if (Math.Abs(e.VerticalOffset) > MiscExtensions.DpToPixels(100))
            {
                float alpha = ((float)Math.Abs(e.VerticalOffset) - (float)MiscExtensions.DpToPixels(100)) / (float)MiscExtensions.DpToPixels(20);

                if (CollapsingLayout != null)
                    CollapsingLayout.TitleEnabled = false;

                BlurredImage.Alpha = alpha;
                _toolbarTitle.Alpha = alpha;
            }
            else
            {
                // Below the threshold, both the blurred image and the title are hidden.
                BlurredImage.Alpha = 0f;
                _toolbarTitle.Alpha = 0f;
            }
        }
    }
}
