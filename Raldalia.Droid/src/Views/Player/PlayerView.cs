/*
 * Full player fragment, placed in playerContainer, which RaldaliaView inserts when missing. While
 * resumed it tints the progress bar background from the artwork's dominant color. While the volume
 * slider is touched, it fades in either a blurred snapshot or a dim backdrop. The handlers are
 * attached in OnResume and detached in OnPause, so they act only between the two.
 */
using System;
using Android.Animation;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Support;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.Player;
using Raldalia.Droid.Controls;
using MvvmCross.Binding.BindingContext;

namespace Raldalia.Droid.Views.Player
{

	public class PlayerView : BaseFragment<PlayerViewModel>, IFragment
	{
		public PlayerView() : base(Resource.Layout.window_player)
		{
		}

		public override int ContainerId => Resource.Id.playerContainer;
		public override int? EntryAnimation => Resource.Animation.window_down_in;
		public override int? ExitAnimation => Resource.Animation.window_down_out;
		public override bool AddToBackStack => true;
		public override bool IsSingleInstance => true;
		/// <summary>
		/// Each access looks the view up again, so View must already exist.
		/// </summary>
		public EnhancedImageView Artwork => View.FindViewById(Resource.Id.artwork) as EnhancedImageView;
		public BlurringView BlurringView => View.FindViewById<BlurringView>(Resource.Id.sliderBlurringView);
		public VolumeSlider VolumeSlider => View.FindViewById<VolumeSlider>(Resource.Id.playerVolumeIcon);

		public override void OnResume()
		{
			base.OnResume();
			Artwork.SuccessLoad += ArtworkLoaded;
			VolumeSlider.TouchStarted += VolumeSliderTouchStarted;
			VolumeSlider.TouchEnded += VolumeSliderTouchEnded;

			// Focus goes to the root view so that it receives key input.
			View.FocusableInTouchMode = true;
			View.RequestFocus();
		}

		public override void OnPause()
		{
			base.OnPause();
			Artwork.SuccessLoad -= ArtworkLoaded;
			VolumeSlider.TouchStarted -= VolumeSliderTouchStarted;
			VolumeSlider.TouchEnded -= VolumeSliderTouchEnded;
		}

		void ArtworkLoaded(object sender, EventArgs e)
		{
			// No tint is applied when full-screen artwork is shown.
			if (!ViewModel.ShowFullScreenArtwork)
			{
				var bmp = (Artwork.Drawable as Android.Graphics.Drawables.BitmapDrawable)?.Bitmap;
				if (bmp != null)
				{
					var palette = Palette.From(bmp).Generate();
					var dominantColor = new Android.Graphics.Color(palette.GetDominantColor(0));
					// Default 0 means the palette found no dominant color, so the app color is
					// used.
					if ((int)dominantColor == 0)
						dominantColor = new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.app));
					// Example: a value of 0.2 becomes 0.4, and 0.9 becomes 0.675.
					float[] hsv = new float[3];
					// Saturation is scaled by 1.5, and values over 1 are left as they are.
					Color.ColorToHSV(dominantColor, hsv);
					hsv[1] *= 1.5f;
					if (hsv[2] < 0.25)
						hsv[2] *= 2; // very dark, lighten it
					if (hsv[2] > 0.8)
						hsv[2] *= 0.75f; // very bright, darken it some
					dominantColor = Color.HSVToColor(hsv);
					View.FindViewById(Resource.Id.progressBarBackground).SetBackgroundColor(dominantColor);
				}
			}
		}

		void VolumeSliderTouchStarted(object sender, EventArgs e)
		{
			if (Device.BlurringEnabled)
			{
				// The slider is hidden during the 0.1-scale snapshot so it does not appear in the
				// blurred image.
				VolumeSlider.Visibility = ViewStates.Invisible;
				Bitmap b = View.Snapshot(0.1f, Bitmap.Config.Argb8888);
				VolumeSlider.Visibility = ViewStates.Visible;
				BlurringView.SetSourceBitmap(b);
				BlurringView.Invalidate();
			}
			else
				BlurringView.SetBackgroundColor(new Android.Graphics.Color(0, 0, 0, 153));
			// Both paths fade the overlay in over 250 ms, and touch end fades it out again.
			BlurringView.Animate()
						.Alpha(1)
						.SetInterpolator(new DecelerateInterpolator())
						.SetDuration(250);
		}

		void VolumeSliderTouchEnded(object sender, EventArgs e)
		{
			BlurringView.Animate()
						.Alpha(0)
						.SetInterpolator(new DecelerateInterpolator())
						.SetDuration(250);
		}
	}
}
