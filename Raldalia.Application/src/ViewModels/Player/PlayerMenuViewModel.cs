/*
 * Builds the player's overflow menu and its title. On appearing it fetches the current playable
 * through the API, derives the title from the playable's underlying type, and fills the menu with
 * a single favourite-artist switch when the base class exposes a ServiceArtist, clearing it
 * otherwise; each track change rebuilds the menu the same way. Selecting an item runs that item's
 * own command, and the favourite switch adds or deletes the artist through the taste service, then
 * flips Favourited, which the switch reads back through its getter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.Playables.Model;
using Teltetec.Core.Domain.SearchBrowse.Playables.Api;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using Parameters = Teltetec.Core.Domain.Playables.Model.Parameters;

namespace Raldalia.Application.ViewModels.Player
{
    public class PlayerMenuViewModel : PlayerViewModelBase
    {
        private readonly ITasty _tasty;
        private readonly IApi _api;
        /// <summary>
        /// In this class it changes only when the favourite command toggles it; nothing here loads
        /// it from the taste service.
        /// </summary>
        private bool _favourited;
        private MvxCommand<SettingsItem> _itemSelectedCommand;
        private string _title;

        public MvxObservableCollection<SettingsItem> MenuItems { get; set; } =
            new MvxObservableCollection<SettingsItem>();

        public PlayerMenuViewModel(IServiceAccounts serviceAccounts, ITasty tasty, IApi api)
            : base(serviceAccounts)
        {
            _tasty = tasty;
            _api = api;
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool Favourited
        {
            get { return _favourited; }
            set { SetProperty(ref _favourited, value); }
        }

        /// <summary>
        /// Created once on first access; it forwards to the selected item's own Command with a null
        /// parameter, and an item whose Command is null does nothing.
        /// </summary>
        public MvxCommand<SettingsItem> ItemSelectedCommand
            => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<SettingsItem>(item => item.Command?.Execute(null)));

        public IMvxCommand FavouriteArtistCommand => new MvxCommand(OnFavouriteArtistCommand);

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            var currentPlayable =
                await
                    _api.MakeRequest<GetUserPlayableApiRequest, Playable>(
                        req => { req.PlayableId = Player.PlayableId; });

            // A missing playable or missing parameters passes a null type, which matches no case
            // and gives an empty title.
            Title = UpdateSummaryText(currentPlayable?.Parameters?.GetUnderlyingType(), currentPlayable);
            UpdateMenuItems();
        }

        public override Task OnDisappearing()
        {
            Dispose();
            return base.OnDisappearing();
        }

        protected override void OnTrackChanged(object sender, Track track)
        {
            base.OnTrackChanged(sender, track);
            UpdateMenuItems();
        }

        private void UpdateMenuItems()
        {
            var artist = ServiceArtist;
            if (artist != null)
            {
                // The switch is built only while the collection is empty, so later track changes
                // with an artist keep the existing item instead of recreating it; the "Favourited"
                // string matches the property the getter lambda reads.
                if (!MenuItems.Any())
                {
                    MenuItems.ReplaceWith(
                        new ObservableCollection<SettingsItem>
                        {
                            new SwitchSettingsItem(
                                Translation.player_favourite_artist, this, () => Favourited,
                                "Favourited", FavouriteArtistCommand, true)
                        });
                }
            }
            else
            {
                // Without an artist the favourite option is removed entirely.
                MenuItems.Clear();
            }
        }

        private string UpdateSummaryText(string presetType, Playable playable)
        {
            // Example: "album" returns Player.SourceName; "taste" in discovery mode returns the
            // play-me heading followed by " - " and the discovery text; any other value, including
            // null, falls through to string.Empty.
            switch (presetType)
            {
                case "playlist":
                case "album":
                case "artist":
                case "internetradio":
                    return Player.SourceName;

                case "taste":
                {
                    var text = Translation.home_heading_playme;
                    var parameters = playable?.Parameters;

                    if (parameters != null)
                    {
                        // When both flags are set, the discovery text wins because the conditional
                        // tests IsDiscoveryMode first.
                        if (playable.Parameters.IsDiscoveryMode || playable.Parameters.IsFavouritesMode)
                        {
                            text +=
                                string.Format(" - {0}", 
                                    playable.Parameters.IsDiscoveryMode
                                        ? Translation.music_now_discovery
                                        : Translation.music_now_favourites);
                        }
                    }

                    return text;
                }
            }
            return string.Empty;
        }

        private void OnFavouriteArtistCommand()
        {
            if (ServiceArtist != null)
            {
                if (Favourited)
                {
                    // Removal sends a new Artist carrying only the Id, while adding passes the
                    // whole ServiceArtist.
                    _tasty.Delete(new Artist { Id = ServiceArtist.Id });
                }
                else
                    _tasty.Add(ServiceArtist);

                // The flag flips right after the taste call; with no ServiceArtist nothing is sent
                // and the flag stays as it was.
                Favourited = !Favourited;
            }
        }
    }
}
