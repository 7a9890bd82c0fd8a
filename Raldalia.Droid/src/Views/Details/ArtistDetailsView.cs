/*
 * An artist details activity that fills its recycler with the details adapter. Only while it is in
 * the foreground, it listens for command messages on the app messenger and turns known command
 * names into runs of the view model's commands. The subscription starts in OnResume and is
 * disposed in OnPause, so a paused screen does not react to messages.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Messages;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;

namespace Raldalia.Droid.Views.Details
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ArtistDetailsView : DetailsViewBase<ArtistDetailsViewModel>
    {
        /// <summary>
        /// Kept in a field because the subscription lasts only while the token is held and until it
        /// is disposed. It is replaced on each resume.
        /// </summary>
        private MvxSubscriptionToken _commandToken;

        public ArtistDetailsView()
            : base(Resource.Layout.view_artist_details)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.Adapter = new DetailsRecyclerAdapter(BindingContext);
        }

        protected override void OnResume()
        {
            base.OnResume();

            _commandToken = Mvx.Resolve<IMvxMessenger>().Subscribe<CommandMessage>(OnCommandMessage);
        }

        protected override void OnPause()
        {
            base.OnPause();

            _commandToken?.Dispose();
        }

        private void OnCommandMessage(CommandMessage msg)
        {
            // Command names are lowercased with the invariant culture, so matching ignores case.
            // Names not listed here are ignored.
            switch (msg.Command.ToLowerInvariant())
            {
                case "expandbiography":
                    ViewModel.ExpandBiographyCommand.Execute(msg.Parameter);
                    // After the biography expands, the list jumps back to its first item.
                    Recycler.ScrollToPosition(0);
                    break;
                case "wikipedialink":
                    ViewModel.WikipediaLinkCommand.Execute(msg.Parameter);
                    break;
                case "wikipediaattribution":
                    ViewModel.WikipediaAttributionCommand.Execute(msg.Parameter);
                    break;
            }
        }
    }
}
