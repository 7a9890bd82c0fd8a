/*
 * Shows the details of a single mix that arrives as JSON. Init parses the mix and sets the image
 * and titles, so it has to run before OnAppearing. OnAppearing then fills the one description
 * group, picks its image type, and resolves the service account from the playability service
 * before handing over to the base class. Play and add-to-preset both work on that same parsed mix,
 * and play also passes along the optional profile id.
 */
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities;
using Raldalia.Application.Converters;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Content;
using Raldalia.Core.Domain.Strings;
using Raldalia.Core.Domain.Details.Model;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;

namespace Raldalia.Application.ViewModels.Details
{
    public class PlayMeDetailsViewModel : DetailsViewModelBase
    {
        private readonly IPlayabilityService _playability;

        MyMix _myMix;
        private string _profileId;

        public MvxObservableCollection<ContentGroup> ContentGroups { get; } = new MvxObservableCollection<ContentGroup>();

        public PlayMeDetailsViewModel(ITasty tasty,
                                      IDialog dialog,
                                      IPlayabilityService playability,
                                      ILauncherMessageStateRepository launcherRepo,
                                      IConfigManager configManager,
                                      IServiceAccounts serviceAccounts)
        {
            _playability = playability;
        }

        public double MusicProfileHeight { get; set; }

        protected override string StandardSubtitleText
        {
            // A null mix or a null mode falls back to "default" before it reaches the subtitle
            // converter.
            get { return new MusicNowSubtitleConverter().Convert(_myMix?.Mode ?? "default", typeof(string), null, CultureInfo.CurrentCulture).ToString(); }
        }

        protected override string LauncherSubtitleText
        {
            get { return string.Format(Translation.details_playme_launchertext, ServiceAccount.Name); }
        }

        protected override string LauncherMessageBodyText
        {
            get { return string.Format(Translation.details_launcher_dialog_playmebody, ServiceAccount.Name); }
        }

        /// <summary>
        /// profileId is kept so that it can be passed on later to Play and to the presets screen.
        /// </summary>
        public void Init(string mixJson, string profileId = null)
        {
            _profileId = profileId;
            _myMix = JsonConvert.DeserializeObject<MyMix>(mixJson);
            // If the image set is null or empty, ImageUri ends up null.
            ImageUri = _myMix.ImageSet?.FirstOrDefault()?.Biggest;
            Title = new MusicNowTitleConverter().Convert(_myMix, typeof(string), null, CultureInfo.CurrentCulture).ToString();
            ViewTitle = Title;
        }

        public async override Task OnAppearing()
        {
            IsBusy = true;

            // The page always shows exactly one group. ReplaceWith throws away whatever an earlier
            // appearance added.
            var cg = new List<ContentGroup>
            {
                new PlayMeDescriptionContentGroup
                {
                    Description = _myMix.GenerateDescription(),
                    ImageType = GetImageType()
                }
            };
            ContentGroups.ReplaceWith(cg);

            // The account comes from the CanPlay result and is null when that result is null. The
            // lambda's parameter is never used.
            await SetupServiceAccount(s => _playability.CanPlay(_myMix)?.ServiceAccount);

            await base.OnAppearing();
            IsBusy = false;
        }

        /// <summary>
        /// This reads the play-me flag of the shared launcher state, which SetMessageState below
        /// sets to true.
        /// </summary>
        protected override bool HasSeenMessage(LauncherMessageState state)
        {
            return state.HasSeenPlayMeMessage;
        }

        protected override void SetMessageState(LauncherMessageState state)
        {
            state.HasSeenPlayMeMessage = true;
        }

        protected override async Task OnPlay()
        {
            await ShowLauncherPromptIfRequired(() => CanPlay(_myMix), async () =>
            {
                var playabilityResult = await Playability.Play(_myMix, serviceAccount: ServiceAccount, profileId: _profileId);
                HandlePlayabilityResult(playabilityResult);
            });
        }

        protected override void OnAddToPresetCommand()
        {
            // TypeNameHandling.Objects writes each object's .NET type name into the JSON. A null
            // mix is sent as an empty MyMix rather than as null.
            var json = JsonConvert.SerializeObject(_myMix ?? new MyMix(), Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
            ShowViewModel<PresetsViewModel>(new { deviceId = string.Empty, objectJson = json, userProfileId = _profileId });
        }

        bool CanPlay(MyMix myMix)
        {
            return Playability.CanPlay(_myMix).Outcome == PlayabilityResult.ResultOutcome.Ok;
        }

        /// <summary>
        /// When there are genres, the three known modes map to their Genre variants. Anything else
        /// falls through to the plain mapping. For example, "discovery" with no genres gives
        /// Discovery, and an unknown mode gives Full whether genres are present or not.
        /// </summary>
        PlayMeClusterImageType GetImageType()
        {
            // A null mix or null genres makes the comparison null > 0, which is false, so the
            // genre switch is skipped.
            if (_myMix?.Genres?.Count() > 0)
            {
                switch (_myMix?.Mode)
                {
                    case "default":
                        return PlayMeClusterImageType.Genre;
                    case "discovery":
                        return PlayMeClusterImageType.GenreDiscovery;
                    case "favourites":
                        return PlayMeClusterImageType.GenreFavourites;
                }
            }

            switch (_myMix?.Mode)
            {
                case "default":
                    return PlayMeClusterImageType.Full;
                case "discovery":
                    return PlayMeClusterImageType.Discovery;
                case "favourites":
                    return PlayMeClusterImageType.Favourites;
                default:
                    return PlayMeClusterImageType.Full;
            }
        }
    }

    /// <summary>
    /// Carries the generated description and image type that OnAppearing builds for the single
    /// group on this page.
    /// </summary>
    public class PlayMeDescriptionContentGroup : ContentGroup
    {
        public string Description { get; set; }

        public PlayMeClusterImageType ImageType { get; set; }
    }
}
