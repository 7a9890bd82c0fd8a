/*
 * Activity base that lays out fullscreen, pads a content view for the mini player, and inserts
 * missing player and popup containers into the root layout. On resume it applies the mini player's
 * current visibility through the same handler used for change notifications, then subscribes
 * weakly until pause. Unlike the fragment base, it remembers the first bottom padding it sees, so
 * each call sets an absolute value rather than adding to the current one. Containers can only be
 * inserted when the content root is a ViewGroup that is not a LinearLayout.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Extensions;
using Teltetec.DroidHelpers.Support;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.ExtensionMethods;
using Raldalia.Droid.Styles;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.WeakSubscription;
using Debugger = System.Diagnostics.Debugger;

namespace Raldalia.Droid.Views.Base
{
	public abstract class RaldaliaView<T> : TeltetecViewBase<T>
		where T : ViewModelBase
	{
		private MvxNotifyPropertyChangedEventSubscription _propertyChangedToken;
		private bool _viewResizedForMiniPlayer;
		private int? _originalPaddingBottom;

		public RaldaliaView(int layoutId) : base(layoutId)
		{
		}

		protected bool IsFullscreen => true;
		/// <summary>
		/// Takes the first child of the content root; the result is null when the root is not a
		/// ViewGroup or has no children, and then no padding is applied.
		/// </summary>
		protected virtual View MiniPlayerAdjustingView => ((FindViewById(Android.Resource.Id.Content) as ViewGroup).GetChildAt(0) as ViewGroup)?.GetChildAt(0);

		public override void OnBackPressed()
		{
			// After the default back handling, a visible blur overlay fades out over 250 ms.
			base.OnBackPressed();
			var blurView = FindViewById(Resource.Id.blurView);
			if (blurView != null && blurView.Alpha > 0)
			{
				blurView.Animate()
					.Alpha(0)
					.SetInterpolator(new DecelerateInterpolator())
					.SetDuration(250);
			}
		}

		protected override async void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// When the helper returns true for the restored bundle, padding is reset to its
			// no-mini-player value.
			if (await this.HandleRestoredActivity(bundle))
			{
				OnMiniPlayerVisibilityChanged(false);
			}
		}

		protected override void OnResume()
		{
			if (IsFullscreen)
			{
				// LayoutStable with LayoutFullscreen lets content draw behind the status bar while
				// keeping insets stable.
				Window.DecorView.SystemUiVisibility =
					(StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
			}

			if (ViewModel?.SupportsMiniPlayer ?? false)
			{
				// A synthetic IsVisible change applies the current state through the same flag
				// check before subscribing.
				OnMiniPlayerPropertyChanged(this, new PropertyChangedEventArgs(nameof(ViewModel.MiniPlayer.IsVisible)));
				_propertyChangedToken =
					ViewModel.MiniPlayer.WeakSubscribe(OnMiniPlayerPropertyChanged);
			}

			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
			_propertyChangedToken?.Dispose();
			_propertyChangedToken = null;
		}

		protected virtual void OnMiniPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The flag starts false, so a hidden mini player at first resume causes no call, and
			// repeated notifications with the same value are ignored.
			if (e.PropertyName == nameof(ViewModel.MiniPlayer.IsVisible) && _viewResizedForMiniPlayer != ViewModel.MiniPlayer.IsVisible)
			{
				_viewResizedForMiniPlayer = ViewModel.MiniPlayer.IsVisible;
				if (ViewModel?.SupportsMiniPlayer ?? false)
				{
					OnMiniPlayerVisibilityChanged(ViewModel.MiniPlayer.IsVisible);
				}
			}
		}

		protected virtual void OnMiniPlayerVisibilityChanged(bool isVisible)
		{
			RunOnUiThread(() =>
			{
				View view = MiniPlayerAdjustingView;
				// The padding from layout is stored once, so hiding takes the bar height off again.
				_originalPaddingBottom = _originalPaddingBottom ?? view?.PaddingBottom;
				view?.SetPadding(view.PaddingLeft, view.PaddingTop, view.PaddingRight, (_originalPaddingBottom ?? 0) + (isVisible ? Styles.Dimension.MiniPlayerHeight.DpToPixels() : 0));
				view?.RequestLayout();
			});
		}

		protected override void AddFragmentContainersIfMissing()
		{
			// Runs only when the layout has a mini player container but no player container.
			if (FindViewById(Resource.Id.miniPlayerContainer) != null && FindViewById(Resource.Id.playerContainer) == null)
			{
				var playerContainer = FindViewById<FrameLayout>(Resource.Id.playerContainer);
				if (playerContainer != null)
				{
					return;
				}

				// The root is the first child of the content frame; the new views are added as its
				// last children.
				var rootView = FindViewById<ViewGroup>(Android.Resource.Id.Content)?.GetChildAt(0) as ViewGroup;
				if (rootView == null)
				{
					return;
				}

				// A LinearLayout root gets nothing added; a warning is logged and an attached
				// debugger breaks.
				if (rootView is LinearLayout)
				{
					Logger.Warning("====== View does not contain FrameLayout with id 'playerContainer' and the root layout is a LinearLayout - cannot auto-add!");
					if (Debugger.IsAttached)
					{
						Debugger.Break();
					}

					return;
				}

				if (playerContainer == null)
				{
					playerContainer = new FrameLayout(Android.App.Application.Context)
					{
						LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
					};

					// FitsSystemWindows is copied so the new frame takes the same insets as the
					// root.
					if (rootView.FitsSystemWindows)
					{
						playerContainer.SetFitsSystemWindows(true);
					}

					// PlayerView's ContainerId looks up this ID.
					playerContainer.Id = Resource.Id.playerContainer;
					rootView.AddView(playerContainer);
				}
			}

			// The early returns in the block above also skip this step.
			if (FindViewById(Resource.Id.popupOverlay) == null)
			{
				var rootView = FindViewById<ViewGroup>(Android.Resource.Id.Content)?.GetChildAt(0) as ViewGroup;
				if (rootView == null)
				{
					return;
				}

				if (rootView is LinearLayout)
				{
					Logger.Warning("====== View does not contain 'popupOverlay' and the root layout is a LinearLayout - cannot auto-add!");
					if (Debugger.IsAttached)
					{
						Debugger.Break();
					}

					return;
				}

				// The blur view is added before the popup frame so that the popup draws above it;
				// OnBackPressed finds the blur view by its blurView ID.
				var blurView = new BlurringView(Android.App.Application.Context)
				{
					LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
				};

				if (rootView.FitsSystemWindows)
				{
					blurView.SetFitsSystemWindows(true);
				}

				blurView.Id = Resource.Id.blurView;
				rootView.AddView(blurView);

				var popupFrameLayout = new FrameLayout(Android.App.Application.Context)
				{
					LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
				};

				if (rootView.FitsSystemWindows)
				{
					popupFrameLayout.SetFitsSystemWindows(true);
				}

				popupFrameLayout.Id = Resource.Id.popupOverlay;
				rootView.AddView(popupFrameLayout);
			}
		}
	}
}
