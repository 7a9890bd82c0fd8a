/*
 * Shows the sound settings list, with a template chosen for each item by
 * SoundSettingsTemplateSelector. While the activity is resumed, it listens on the messenger for
 * CommandMessage. It relays button1 and button2 commands to the matching command of the
 * TwoButtonsSettingsItem sent as the message parameter.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Messages;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SoundSettingsView : RaldaliaView<SoundSettingsViewModel>
    {
        public SoundSettingsView() : base(Resource.Layout.SoundSettingsView)
        {
        }

        protected override View MiniPlayerAdjustingView => Recycler;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Recycler.ItemTemplateSelector = new SoundSettingsTemplateSelector();
        }

        MvxSubscriptionToken _commandToken;
        protected override void OnResume()
        {
            base.OnResume();
            // The subscription lasts as long as the token is held. The token is disposed in
            // OnPause, so messages that arrive while the activity is paused are not handled.
            _commandToken = Mvx.Resolve<IMvxMessenger>().Subscribe<CommandMessage>(OnCommandMessage);
        }

        protected override void OnPause()
        {
            base.OnPause();
            _commandToken?.Dispose();
        }

        void OnCommandMessage(CommandMessage msg)
        {
            var item = msg.Parameter as TwoButtonsSettingsItem;
            // Matching ignores case because the command is lowered first; any other command name
            // is ignored.
            switch (msg.Command.ToLowerInvariant())
            {
                case "button1":
                    item.ButtonOneCommand.Execute(null);
                    return;
                case "button2":
                    item.ButtonTwoCommand.Execute(null);
                    return;
                default:
                    return;
            }
        }

        MvxRecyclerView _recycler;
        protected MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));
    }
}
