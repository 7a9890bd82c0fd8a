/*
 * Adds the mini player's height to this fragment's bottom padding while the mini player is
 * visible, for view models that support it. On resume it applies the current visibility, then
 * subscribes weakly to the mini player's property changes until pause. Padding changes are
 * relative, so the flag is what keeps show and hide paired.
 */
using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Views;
using Teltetec.DroidHelpers.Extensions;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Styles;
using MvvmCross.Platform.WeakSubscription;

namespace Raldalia.Droid.Views.Base
{
	public abstract class RaldaliaFragment<T> : BaseFragment<T>, IRaldaliaFragment
		where T : ViewModelBase
	{
		private MvxNotifyPropertyChangedEventSubscription _propertyChangedToken;
		/// <summary>
		/// Tracks whether the extra bottom padding is currently applied, so padding is added only
		/// once per show and removed only once per hide.
		/// </summary>
		private bool _viewResizedForMiniPlayer;

		public RaldaliaFragment(int layoutId) : base(layoutId)
		{
		}

		public override void OnResume()
		{
			if (ViewModel?.SupportsMiniPlayer ?? false)
			{
				// The current state is applied before subscribing, so a change made while paused
				// is still reflected.
				OnMiniPlayerVisibilityChanged(ViewModel.MiniPlayer.IsVisible);
				_propertyChangedToken =
					ViewModel.MiniPlayer.WeakSubscribe(OnMiniPlayerPropertyChanged);
			}

			base.OnResume();
		}

		public override void OnPause()
		{
			base.OnPause();
			// The token is nulled so a second pause does not dispose it again.
			_propertyChangedToken?.Dispose();
			_propertyChangedToken = null;
		}

		public virtual void OnMiniPlayerVisibilityChanged(bool isVisible)
		{
			if (_viewResizedForMiniPlayer != isVisible)
			{
				Activity.RunOnUiThread(() =>
				{
					// Showing adds the bar height and hiding removes it again.
					View.SetPadding(View.PaddingLeft, View.PaddingTop, View.PaddingRight, View.PaddingBottom + (isVisible ? Dimension.MiniPlayerHeight.DpToPixels() : -Dimension.MiniPlayerHeight.DpToPixels()));
					View.RequestLayout();
				});
				// The flag is set right away, before the posted padding change runs, so a second
				// call for the same state is ignored.
				_viewResizedForMiniPlayer = isVisible;
			}
		}

		protected virtual void OnMiniPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ViewModel.MiniPlayer.IsVisible))
			{
				OnMiniPlayerVisibilityChanged(ViewModel.MiniPlayer.IsVisible);
			}
		}

		protected void ClearFocus()
		{
			// Moves focus to the play button if the layout has one; otherwise nothing happens.
			View.FindViewById(Resource.Id.btnPlay)?.RequestFocus(FocusSearchDirection.Up);
		}
	}
}
