/*
 * Shows a radio station parsed from JSON. Init fills the titles, the image and one info group
 * straight away. After the base appearance, OnAppearing loads the taste profile off the UI thread
 * and marks the station as a favourite when it appears in the liked radio or the liked playlists.
 * This view turns off launcher behaviour and the service-account requirement. Its favourite
 * actions add the station to, or delete it from, the taste profile.
 */
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.CoreTypes;
using Raldalia.Core.Domain.Details.Model;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Teltetec.Core.Domain.Account.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Raldalia.Application.ViewModels.Details
{
    public class RadioDetailsViewModel : DetailsViewModelBase
    {
        private RadioStationGroup _radioStation;
        public RadioStationGroup RadioStation
        {
            get { return _radioStation; }
            set { SetProperty(ref _radioStation, value); }
        }

        protected override string StandardSubtitleText
        {
            get { return Translation.details_radio_subtitle; }
        }

        protected override string LauncherSubtitleText
        {
            // Empty because CanHaveLauncherBehaviour is false for radio.
            get { return string.Empty; }
        }

        protected override bool CanHaveLauncherBehaviour
        {
            get { return false; }
        }

        protected override bool RequiresServiceAccount
        {
            get { return false; }
        }

        public void Init(string radioJson)
        {
            // RadioStation is set through SetProperty, so anything bound to it is notified.
            RadioStation = JsonConvert.DeserializeObject<RadioStationGroup>(radioJson);

            ViewTitle = RadioStation.Name;
            Title = RadioStation.Name;
            ImageUri = RadioStation.ImageUrl?.Biggest;

            var cg = new List<ContentGroup>
            {
                new RadioDetailsContentGroup
                {
                    // The group's only content is the station's description, under a translated
                    // heading.
                    GroupName = Translation.details_radio_info,
                    Info = RadioStation.Description
                }
            };

            ContentGroups.ReplaceWith(cg);
        }

        public MvxObservableCollection<ContentGroup> ContentGroups { get; } = new MvxObservableCollection<ContentGroup>();

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // The taste fetch runs on the thread pool. IsFavourite is then set back on the main
            // thread, because bound views observe it.
            await Task.Run(async () =>
            {
                var taste = await Tasty.Get(true);
                InvokeOnMainThread(() =>
                {
                    // A match needs both Id and Service to be equal. Because && binds tighter than
                    // ||, a match in either list is enough. A null list counts as no match.
                    IsFavourite = taste.LikedRadio != null && taste.LikedRadio.Any(x => x.Id == RadioStation.Id && x.Service == RadioStation.Service) ||
                              taste.LikedPlaylists != null && taste.LikedPlaylists.Any(x => x.Id == RadioStation.Id && x.Service == RadioStation.Service);
                });
            });
        }

        protected override async Task OnPlay()
        {
            var playabilityResult = await Playability.Play(RadioStation, null, true);
            HandlePlayabilityResult(playabilityResult);
        }

        protected override void OnAddToPresetCommand()
        {
            // Unlike the play-me preset, no user profile id is passed. The JSON carries type names
            // just as it does there.
            var json = JsonConvert.SerializeObject(RadioStation, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
            ShowViewModel<PresetsViewModel>(new { deviceId = string.Empty, objectJson = json });
        }

        protected async override Task DoFavourite()
        {
            await Tasty.Add(RadioStation);
        }

        protected async override Task DoUnfavourite()
        {
            await Tasty.Delete(RadioStation);
        }
    }
}
