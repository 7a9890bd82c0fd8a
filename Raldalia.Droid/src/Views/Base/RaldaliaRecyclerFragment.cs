/*
 * Pads the bottom of a recycler fragment's root view by the mini-player height while the view
 * model's mini player is visible. OnViewCreated records the view's original bottom padding.
 * OnResume applies the current visibility and subscribes to the mini player's property changes.
 * OnPause disposes that subscription, so visibility updates arrive only between resume and pause.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Teltetec.DroidHelpers.Extensions;
using MvvmCross.Platform.WeakSubscription;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Styles;

namespace Raldalia.Droid.Views.Base
{
    public abstract class RaldaliaRecyclerFragment<T> : Teltetec.DroidHelpers.Views.BaseInterfaces.BaseRecyclerFragment<T>
        where T : ViewModelBase
    {
        private int _originalPaddingBottom;
        private MvxNotifyPropertyChangedEventSubscription _propertyChangedToken;

        public RaldaliaRecyclerFragment(int layoutId, int recyclerId) : base(layoutId, recyclerId) { }

        public override void OnResume()
        {
            // Screens whose view model is null or does not support the mini player skip both the
            // padding and the subscription.
            if (ViewModel?.SupportsMiniPlayer ?? false)
            {
                OnMiniPlayerVisibilityChanged(ViewModel.MiniPlayer.IsVisible);
                _propertyChangedToken = ViewModel.MiniPlayer.WeakSubscribe(OnMiniPlayerPropertyChanged);
            }

            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();

            _propertyChangedToken?.Dispose();
            _propertyChangedToken = null;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _originalPaddingBottom = view.PaddingBottom;
        }

        protected virtual void OnMiniPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.MiniPlayer.IsVisible))
            {
                OnMiniPlayerVisibilityChanged(ViewModel.MiniPlayer.IsVisible);
            }
        }

        protected virtual void OnMiniPlayerVisibilityChanged(bool isVisible)
        {
            Activity.RunOnUiThread(() =>
            {
                // The padding is built from the recorded original rather than the current value,
                // so repeated toggles never stack up: with an original of 16 px and a height
                // converting to 150 px, showing gives 166 and hiding restores 16.
                View.SetPadding(
                    View.PaddingLeft,
                    View.PaddingTop,
                    View.PaddingRight,
                    _originalPaddingBottom + (isVisible ? Dimension.MiniPlayerHeight.DpToPixels() : 0));
                // The layout request comes after the padding change so the new padding is applied
                // on the next layout pass.
                View.RequestLayout();
            });
        }
    }
}
