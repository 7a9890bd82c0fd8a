/*
 * Android view presenter that maps view models to fragment views and tracks close requests. Close
 * requests arrive as presentation hints, are recorded, and are consumed one at a time through
 * IsCloseRequested. It suppresses a second mini player while one is visible. When a fragment that
 * asks for lights-out mode is shown, it dims and/or blurs a shared BlurringView backdrop and fades
 * it in. When such a fragment closes, the backdrop fades out. The backdrop is looked up by id in
 * the support activity each time. If the layout has no such view, no lights-out effect is applied.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views.Animations;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Presenter;
using Teltetec.DroidHelpers.Support;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.Account;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Application.ViewModels.Player;
using Raldalia.Application.ViewModels.Radio;
using Raldalia.Droid.Views;
using Raldalia.Droid.Views.Account;
using Raldalia.Droid.Views.Details;
using Raldalia.Droid.Views.Details.SeeAll;
using Raldalia.Droid.Views.FTU;
using Raldalia.Droid.Views.Player;
using Raldalia.Droid.Views.Radio;
using Teltetec.Droid.Extensions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platform;
using Android.Support.V7.App;
using Android.Content;

namespace Raldalia.Droid.PlatformSpecific
{
    public class RaldaliaViewPresenter : BasePresenter
    {
        /// <summary>
        /// May hold the same type more than once. Each hint adds one entry and each positive check
        /// removes one.
        /// </summary>
        private List<Type> _closeRequestedViewModels = new List<Type>();

        public RaldaliaViewPresenter(IMvxViewModelLoader viewModelLoader) : base(viewModelLoader)
        {
        }

        /// <summary>
        /// Built anew on each access. Each entry pairs a view model with its fragment view type.
        /// Some entries also name MainContainerViewModel or FtuHomeViewModel, while others pass
        /// null.
        /// </summary>
        protected override Dictionary<Type, ViewModelMappingEntry> ViewModelFragmentMap => new Dictionary<Type, ViewModelMappingEntry>
        {
            {typeof(MiniPlayerViewModel), new ViewModelMappingEntry(null, typeof(MiniPlayerView))},
            {typeof(PlayerMenuViewModel), new ViewModelMappingEntry(null, typeof(PlayerMenuView))},
            {typeof(PlayerViewModel), new ViewModelMappingEntry(null, typeof(PlayerView))},
            {typeof(SearchResultsViewModel), new ViewModelMappingEntry(null, typeof(SearchResultsView))},
            {typeof(HomeViewModel), new ViewModelMappingEntry(typeof(MainContainerViewModel), typeof(HomeView))},
            {typeof(RadioViewModel), new ViewModelMappingEntry(typeof(MainContainerViewModel), typeof(RadioView))},
            {typeof(MainMenuViewModel), new ViewModelMappingEntry(null, typeof(MainMenuView))},
            {typeof(SetupAudioDeviceWifiViewModel), new ViewModelMappingEntry(typeof(FtuHomeViewModel), typeof(SetupAudioDeviceWifiView))},
            {typeof(AllArtistsViewModel), new ViewModelMappingEntry(null, typeof(AllArtistsView))},
            {typeof(AllPlaylistsViewModel), new ViewModelMappingEntry(null, typeof(AllPlaylistsView))},
            {typeof(ConfirmMobileNumberViewModel), new ViewModelMappingEntry(null, typeof(ConfirmMobileNumberView))},
            {typeof(SpotifyPresetPopupViewModel), new ViewModelMappingEntry(null, typeof(SpotifyPresetPopupView))},
            {typeof(CountryDialingCodeViewModel), new ViewModelMappingEntry(null, typeof(CountryDialingCodeView))}
        };

        /// <summary>
        /// Returns true at most once per recorded hint, because a match is removed as it is
        /// reported.
        /// </summary>
        public bool IsCloseRequested(Type viewModelType)
        {
            if (_closeRequestedViewModels.Contains(viewModelType))
            {
                _closeRequestedViewModels.Remove(viewModelType);
                return true;
            }

            return false;
        }

        public override void ChangePresentation(MvxPresentationHint hint)
        {
            // Close hints are only recorded and never reach the base presenter. Every other hint
            // type is passed to the base presenter.
            if (hint is CloseViewModelPresentationHint closeViewModelPresentationHint)
            {
                _closeRequestedViewModels.Add(closeViewModelPresentationHint.ViewModelType);
                return;
            }

            base.ChangePresentation(hint);
        }

        protected override bool HandleFragmentRequest(MvxViewModelRequest request)
        {
            // Ignore request to open mini player fragment if it is already open.
            if (request.ViewModelType == typeof(MiniPlayerViewModel))
            {
                // Both null-conditional steps let this return null when no support activity or
                // fragment manager exists. In that case the request is not suppressed.
                Android.Support.V4.App.Fragment miniFrag = SupportActivity?.SupportFragmentManager?.FindFragmentByTag("miniplayerview");
                if (miniFrag != null && miniFrag.IsVisible)
                {
                    return true;
                }
            }

            // Requests for every other view model, and for a mini player that is not visible, are
            // not handled here.
            return false;
        }

        protected override void OnFragmentShown(IFragment fragment)
        {
            base.OnFragmentShown(fragment);

            // Enable lights out if requested
            if (fragment.UseLightsOutMode != LightsOutMode.LightsOnMode)
            {
                var backdrop = SupportActivity.FindViewById<BlurringView>(Resource.Id.blurringView);
                if (backdrop != null)
                {
                    // Without blurring support, the backdrop is always dimmed, and more heavily:
                    // alpha 153 (0.6 × 255) instead of 102 (0.4 × 255).
                    if (fragment.UseLightsOutMode.HasFlag(LightsOutMode.DimMode) || !Device.BlurringEnabled)
                    {
                        backdrop.SetOverlayColor(Device.BlurringEnabled ? new Android.Graphics.Color(0, 0, 0, (int)(255.0 * 0.4)) : new Android.Graphics.Color(0, 0, 0, (int)(255.0 * 0.6)));
                    }

                    // Set blurred background if requested (and supported)
                    if (fragment.UseLightsOutMode.HasFlag(LightsOutMode.BlurMode) && Device.BlurringEnabled)
                    {
                        // Blur needs both the BlurMode flag and device support. The source is a
                        // snapshot of the whole window's root view.
                        backdrop.SetSourceBitmap(Activity.Window.DecorView.RootView.Snapshot(0.1f, Bitmap.Config.Argb8888));
                    }

                    backdrop.Invalidate();
                    // The backdrop fades in to full opacity over Constants.PageAnimationTime.
                    backdrop.Animate().Alpha(1).SetInterpolator(new DecelerateInterpolator()).SetDuration(Constants.PageAnimationTime);
                }
            }
        }

        protected override void OnFragmentClosed(IFragment fragment)
        {
            // Disable lights out if necessary
            if (fragment.UseLightsOutMode != LightsOutMode.LightsOnMode)
            {
                var backdrop = SupportActivity.FindViewById<BlurringView>(Resource.Id.blurringView);
                // The fade-out runs over 250 ms and only changes the alpha. The overlay color and
                // source bitmap set in OnFragmentShown are left in place.
                backdrop?.Animate().Alpha(0).SetInterpolator(new DecelerateInterpolator()).SetDuration(250);
            }
        }
    }
}
