/*
 * Activity for a group's details, bound to GroupDetailsViewModel with the View_GroupRemove layout.
 * Once the content is set, the recycler gets a nested template selector that maps each
 * SettingsItem's SettingType to a row layout. While the screen is resumed, it subscribes to
 * CommandMessage through the MvvmCross messenger and routes "button1" and "button2" to the
 * commands of the TwoButtonsSettingsItem carried in the message. When the view model turns busy, a
 * blurred snapshot of the window fades in.
 */
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Droid.Extensions;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Messages;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Teltetec.DroidHelpers.Controls;
using System.Windows;
using Android.Widget;
using Teltetec.ApplicationHelpers.ViewModels;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen")]
    public class GroupDetailsView : RaldaliaView<GroupDetailsViewModel>
    {
        private MvxSubscriptionToken _commandToken;
        private class GroupDetailsTemplateSelector : IMvxTemplateSelector
        {
            /// <summary>
            /// The view type is the layout resource id itself, so GetItemViewType's result passes
            /// straight back as the layout to inflate and no lookup table is needed.
            /// </summary>
            public int GetItemLayoutId(int fromViewType)
            {
                return fromViewType;
            }

            public int GetItemViewType(object forItemObject)
            {
                // Any SettingType other than TwoButtons and Default falls through to the
                // group-remove layout.
                switch ((forItemObject as SettingsItem).SettingType)
                {
                    case SettingsItemType.TwoButtons:
                        return Resource.Layout.SoundSettingsItem_TwoButtons;
                    case SettingsItemType.Default:
                        return Resource.Layout.SoundSettingsItem_Speaker;
                    default:
                        return Resource.Layout.SoundSettingsItem_GroupRemove;
                }
            }
        }
        private MvxRecyclerView _recycler;
        private BlurringView _blurBackground;

        public GroupDetailsView() : base(Resource.Layout.View_GroupRemove)
        {
        }

        protected override View MiniPlayerAdjustingView
        {
            get { return FindViewById<FrameLayout>(Resource.Id.RemoveContainer); }
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();
            Recycler.ItemTemplateSelector = new GroupDetailsTemplateSelector();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The token is kept in _commandToken until OnPause disposes it, which ends message
            // delivery. A new subscription is made on every resume.
            _commandToken = Mvx.Resolve<IMvxMessenger>().Subscribe<CommandMessage>(OnCommandMessage);
        }

        protected override void OnPause()
        {
            base.OnPause();

            // The null-conditional covers a pause when no token was stored.
            _commandToken?.Dispose();
        }
        
        protected override void OnViewModelPropertyChangeFired(string propertyName)
        {
            // Only the change to busy triggers the blur. IsBusy turning false does nothing here.
            if (propertyName == nameof(ViewModel.IsBusy) && ViewModel.IsBusy)
            {
                // An alpha of 32 out of 255 gives a light black tint over the blurred image.
                BlurBackground.SetOverlayColor(new Color(0, 0, 0, 32));
                BlurBackground.SetSourceBitmap(Window.DecorView.RootView.Snapshot(0.1f, Bitmap.Config.Argb8888));
                // Fades the blur view to full opacity over 250 ms, slowing toward the end. A
                // ViewPropertyAnimator starts on its own without an explicit Start call.
                BlurBackground.Animate().Alpha(1).SetInterpolator(new Android.Views.Animations.DecelerateInterpolator()).SetDuration(250);
            }
        }

        private void OnCommandMessage(CommandMessage msg)
        {
            // "as" yields null when the message parameter is of another type.
            TwoButtonsSettingsItem item = msg.Parameter as TwoButtonsSettingsItem;
            // Commands are matched case-insensitively. Any other command is ignored.
            switch (msg.Command.ToLowerInvariant())
            {
                case "button1":
                    item.ButtonOneCommand.Execute(null);
                    break;
                case "button2":
                    item.ButtonTwoCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }

        protected MvxRecyclerView Recycler
        {
            get
            {
                return _recycler ??
                    (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView));
            }
        }
        protected BlurringView BlurBackground
        {
            get { return _blurBackground ?? (_blurBackground = FindViewById<BlurringView>(Resource.Id.BlurBackground)); }
        }
    }
}
