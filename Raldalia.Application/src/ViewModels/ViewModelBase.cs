/*
 * Shared base for the app's MvvmCross view models. It resolves services lazily from the container,
 * does per-appearance work (language and config refresh, showing the mini player, listening for
 * firmware updates) and turns API errors and playability outcomes into user dialogs. OnAppearing
 * subscribes to the firmware service's UpdatesAvailable event and OnDisappearing removes it, so
 * the handler is attached only while the view is shown. The handler also detaches itself, and a
 * flag limits the prompt to one per instance. Navigation helpers pass content objects to detail
 * view models as JSON strings.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Environment;
using Raldalia.Core.Domain.Player.Model;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Raldalia.Application.Services;
using Raldalia.Application.Services.Views;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Application.ViewModels.Player;
using Raldalia.Application.ViewModels.SoundSettings;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Raldalia.Core.Domain.Strings;
using Raldalia.Core.Domain;
using Raldalia.Core.Domain.Ftu.Model;
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;
using System.Linq;

namespace Raldalia.Application.ViewModels
{
    /// <summary>
    /// Subclasses opt in or out of shared behaviour by overriding SupportsMiniPlayer,
    /// SupportsUpdatePrompt, ShouldLoadConfig and PresetSelectionDevice.
    /// </summary>
    public abstract class ViewModelBase : TeltetecViewModelBase
    {
        private IMiniPlayerInformer _miniPlayer;
        private IDialog _dialog;
        private IPlayabilityService _playability;
        private IRaldaliaPlayer _player;
        private MvxCommand _navigateToMenuCommand;
        private MvxCommand _navigateToPresetsCommand;		
        private IFirmwareUpdateService _firmwareUpdateService;
        /// <summary>
        /// Set when the first firmware prompt is queued and never reset. An instance therefore
        /// prompts at most once, even though OnAppearing subscribes again on every appearance.
        /// </summary>
        private bool _firmwarePromptShown = false;

        /// <summary>
        /// Each command is created on first read and cached, so every binding sees the same
        /// instance.
        /// </summary>
        public MvxCommand NavigateToMenuCommand => _navigateToMenuCommand ?? (_navigateToMenuCommand = new MvxCommand(() => ShowViewModel<MainMenuViewModel>()));
        public MvxCommand NavigateToPresetsCommand => _navigateToPresetsCommand ?? (_navigateToPresetsCommand = new MvxCommand(DoNavigateToPresetsCommand));

        /// <summary>
        /// Each service property resolves from the Mvx container on first read and caches the
        /// result. The setter lets a caller supply an instance before first use. Assigning null
        /// makes the next read resolve from the container again.
        /// </summary>
        public IMiniPlayerInformer MiniPlayer { get { return _miniPlayer ?? (_miniPlayer = Mvx.Resolve<IMiniPlayerInformer>()); } set { _miniPlayer = value; } }
        public IDialog Dialog { get { return _dialog ?? (_dialog = Mvx.Resolve<IDialog>()); } set { _dialog = value; } }
        public IPlayabilityService Playability { get { return _playability ?? (_playability = Mvx.Resolve<IPlayabilityService>()); } set { _playability = value; } }
        public IRaldaliaPlayer Player { get { return _player ?? (_player = Mvx.Resolve<IRaldaliaPlayer>()); } set { _player = value; } }
		public IFirmwareUpdateService FirmwareUpdateService { get { return _firmwareUpdateService ?? (_firmwareUpdateService = Mvx.Resolve<IFirmwareUpdateService>()); } set { _firmwareUpdateService = value; } }

        public virtual bool SupportsMiniPlayer => false;
		public virtual bool SupportsUpdatePrompt => true;

        /// <summary>
        /// These two resolve IConfigManager on every read instead of caching it.
        /// </summary>
        public bool IsRadioOnlyTerritory => Mvx.Resolve<IConfigManager>().IsRadioOnlyTerritory();
        public bool HomeViewIsRadioHome => Mvx.Resolve<IConfigManager>().HomeViewIsRadioHome();

        /// <summary>
        /// Null makes DoNavigateToPresetsCommand open presets with an empty device id.
        /// </summary>
        protected virtual AudioDevice PresetSelectionDevice => null;
        protected virtual bool ShouldLoadConfig => true;

        /// <summary>
        /// The steps run in order and each is awaited. The language check finishes before the
        /// forced config refresh starts. If either await throws, the mini-player and
        /// firmware-update steps are skipped for this appearance.
        /// </summary>
        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            if (ShouldLoadConfig)
            {
                await Mvx.Resolve<ILastKnownLanguage>().CheckIfLanguageChanged(Mvx.Resolve<IDeviceInformation>().LanguageVariant);
                await Mvx.Resolve<IConfigManager>().RefreshIfRequired(true);
            }

            if (SupportsMiniPlayer)
            {
                ShowMiniPlayerIfPlaying();
            }

            if (SupportsUpdatePrompt)
            {
                // OnDisappearing removes this handler, so each appear/disappear pair leaves no
                // subscription behind.
                FirmwareUpdateService.UpdatesAvailable += FirmwareUpdatesAvailable;
            }
        }

        public override Task OnDisappearing()
        {
            // Runs even when SupportsUpdatePrompt is false. Removing a handler that was never
            // added is a no-op for a C# event. Returns an already completed task.
            FirmwareUpdateService.UpdatesAvailable -= FirmwareUpdatesAvailable;
            return Task.FromResult(0);
        }        

        public void CloseMiniPlayer()
        {
            // Marks the informer hidden before asking navigation to close a mini-player view model
            // built through IocConstruct.
            MiniPlayer.IsVisible = false;
            Close(Mvx.IocConstruct<MiniPlayerViewModel>());
        }

        protected virtual void HandleApiError(ApiErrorInfo err)
        {
            // Marshalled to the main thread so callers on background continuations can report
            // errors. The null callback means OK only dismisses the dialog.
            InvokeOnMainThread(() =>
            {
                Dialog.Show(Translation.general_errordialog_title, GetErrorMessage(err.Error, err.StatusCode), Translation.general_ok, null);
            });
        }

        protected void HandleApiErrorAndGoBack(ApiErrorInfo err)
        {
            HandleApiErrorAndGoBack(err.Error, err.StatusCode);
        }

        protected void HandleApiErrorAndGoBack(ApiError err, System.Net.HttpStatusCode? statusCode = null)
        {
            // Unlike HandleApiError, this closes the current view model, and only after the user
            // taps OK.
            InvokeOnMainThread(() =>
            {
                Dialog.Show(Translation.general_errordialog_title, GetErrorMessage(err, statusCode),Translation.general_ok, () => {
					Close (this);
				});
            });
        }

        /// <summary>
        /// Maps only the error kind to a localized message; statusCode does not affect the result.
        /// For example, ApiError.Timeout returns general_networkerror_timeout, and any value not
        /// listed returns the unexpected-error text.
        /// </summary>
        protected string GetErrorMessage(ApiError err, System.Net.HttpStatusCode? statusCode = null)
        {
            switch (err)
            {
                case ApiError.Unauthenicated:
                    return Translation.general_networkerror_unathenticated;
                case ApiError.BadResponse:
                    return Translation.general_networkerror_failure;
                case ApiError.Offline:
                    return Translation.general_networkerror_offline;
                case ApiError.Timeout:
                    return Translation.general_networkerror_timeout;
                case ApiError.ServiceError:
                    return Translation.general_networkerror_service;
                case ApiError.DeviceDateIncorrect:
                    return Translation.general_networkerror_datetime;
                default:
                    return Translation.general_networkerror_unexpected;
            }
        }

        /// <summary> 
        /// Handles a playability issue adding relevant prompts to the user as necessary 
        /// </summary> 
        /// <param name="playabilityResult">Playability result to handle</param> 
        /// <param name="closeAction">An optional action used to close any necessary page(s) 
        /// before navigating to the account setup screens</param> 
        /// <returns> true if the outcome was a success; otherwise, false</returns> 
        protected virtual bool HandlePlayabilityResult(PlayabilityResult playabilityResult, Action closeAction = null)
        {
            // Does nothing when the user declined or a removal failed (result false). Otherwise it
            // runs closeAction, resumes service sign-in in the FTU state, then opens
            // FtuHomeViewModel flagged as re-entering from the app.
            async Task changeAccounts(bool result)
            {
                if (result)
                {
                    closeAction?.Invoke();
                    await Mvx.Resolve<IFtuState>().ResumeServiceSignIn();
                    ShowViewModel<FtuHomeViewModel>(new { reenteringFlowFromApp = true });
                }
            }

            // An Ok outcome skips every branch and reaches the final return true.
            if (playabilityResult.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                string message = null;
                switch (playabilityResult.Outcome)
                {
                    case PlayabilityResult.ResultOutcome.RequiresSignIn:
                        // The dialog branches use async void local functions. Each wraps its body
                        // in try/catch, because an exception escaping an async void method is
                        // raised on the synchronization context rather than returned to a caller.
                        async void handleRequiresSignInAsync()
                        {
                            try
                            {
                                var result = await Dialog.Confirm(Translation.general_errordialog_title, string.Format(Translation.general_playbackerror_requiressignin, playabilityResult.ServiceAccount?.Name), Translation.general_playbackerror_gotoprofilebutton, Translation.ftu_general_later);
                                await changeAccounts(result);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex.ToString());
                            }
                        }
                        // Returns false at once. The dialog and any account change happen later on
                        // the main thread, after this method has returned.
                        InvokeOnMainThread(handleRequiresSignInAsync);
                        return false;
                    case PlayabilityResult.ResultOutcome.DynamicPlaybackNotSupported:                        
                        async void dynamicPlaybackChangeAccountsAsync()
                        {
                            try
                            {
                                // determine services that support dynamic playback so we indicate to the user
                                var dynamicConfigs = Mvx.Resolve<IConfigManager>().AppConfig.GetServicesThat(s => s.CanPlayDynamic);
                                // Collects the names of configured services whose CanPlayDynamic
                                // is true. They are joined with ", ", and the translated
                                // final-item separator, padded with spaces, is passed as the
                                // second argument. The result is inserted into the message, so the
                                // user sees which services can play this content.
                                message = string.Format(Translation.general_playbackerror_dynamicnotsupported, dynamicConfigs.Select(s => s.Name).Join(", ", $" {Translation.general_list_finalitemseparator_optional} "));

                                var result = await Dialog.Confirm(Translation.general_errordialog_title, message, Translation.general_playbackerror_gotoprofilebutton, Translation.ftu_general_later);
                                await changeAccounts(result);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex.ToString());
                            }
                        }
                        InvokeOnMainThread(dynamicPlaybackChangeAccountsAsync);
                        return false;
                    case PlayabilityResult.ResultOutcome.InsufficentAccount:
                        message = string.Format(Translation.general_playbackerror_insufficientaccount, playabilityResult.ServiceAccount?.Name);
                        break;
                    case PlayabilityResult.ResultOutcome.PlayableCreationFailed:
                        message = Translation.general_playbackerror_serviceerror;
                        break;
                    case PlayabilityResult.ResultOutcome.PlayableTracksMissing:
                        message = Translation.general_playbackerror_tracksmissing;
                        break;
                    // These outcomes, and UserCancelled, only log and leave message null. They
                    // skip the dialog and fall through to return true.
                    case PlayabilityResult.ResultOutcome.NoAudioDevices:
                    case PlayabilityResult.ResultOutcome.MultipleAudioDevices:
                        Logger.Debug(string.Format("{0} found, showing 'choose speaker' prompt", playabilityResult.Outcome));
                        break;
                    case PlayabilityResult.ResultOutcome.UserCancelled:
                        Logger.Debug("User cancelled playability action");
                        break;
                    case PlayabilityResult.ResultOutcome.AppNotInstalled:
                        // A missing account or name puts an empty string into the format instead
                        // of the service name.
                        message = string.Format(Translation.general_playbackerror_appinstallrequired, playabilityResult.ServiceAccount?.Name != null ? playabilityResult.ServiceAccount.Name : string.Empty);
                        break;
                    case PlayabilityResult.ResultOutcome.AccountProblem:
                        Logger.Debug("Account problem");
                        async void accountProblemAsync()
                        {
                            try
                            {
                                var problemMessage = string.Format(Translation.general_playbackerror_accountproblem, playabilityResult.ServiceAccount?.Name);
                                var result = await Dialog.Confirm(Translation.general_playbackerror_accountproblem_title, problemMessage, Translation.general_playbackerror_accountproblem_signinbutton, Translation.ftu_general_later);

                                // On confirmation, the account is removed first. changeAccounts
                                // then starts sign-in only if the removal reported success.
                                if (result)
                                {
                                    var removed = await Mvx.Resolve<IServiceAccounts>().RemoveService(playabilityResult.ServiceAccount.ServiceId, (err) => { Logger.Debug("Failed to remove account"); });
                                    await changeAccounts(removed);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex.ToString());
                            }
                        }
                        InvokeOnMainThread(accountProblemAsync);
                        return false;
                    default:
                        message = Translation.general_playbackerror_serviceerror;
                        break;
                }

                // Every outcome that set a message gets a plain OK dialog and returns false.
                if (message != null)
                {
                    Dialog.Show(Translation.general_errordialog_title, message, Translation.general_ok, null);
                    return false;
                }                
            }

            // success
            return true;
        }

        protected void DoNavigateToPresetsCommand()
        {
            // With no preset device, the presets page still opens, but with an empty deviceId.
            if (PresetSelectionDevice != null)
            {
				ShowViewModel<PresetsViewModel>(new { deviceId = PresetSelectionDevice.Id });
			}
			else
				ShowViewModel<PresetsViewModel>(new { deviceId =  string.Empty });
        }

        protected void ShowArtistDetails(Artist artist)
        {
            // The whole object is serialized to JSON so it can travel as a single string
            // navigation parameter.
            ShowViewModel<ArtistDetailsViewModel>(new { artistJson = JsonConvert.SerializeObject(artist) });
        }

        protected void ShowRadioDetails(ServiceContent radioStation)
        {
            ShowViewModel<RadioDetailsViewModel>(new { radioJson = JsonConvert.SerializeObject(radioStation) });
        }

        protected void ShowPlaylistDetails(ServiceContent playlist)
        {
            ShowViewModel<PlaylistDetailsViewModel>(new { playlistJson = JsonConvert.SerializeObject(playlist) });
        }

        protected void ShowAlbumDetails(ServiceContent content)
        {
            // For albums we need to flag this as a Playlist... the API is treating artist different from all other children 
            var album = content as Playlist;
            ServiceContent albumContent;
            // Builds a new Playlist whatever the input type. When content is a Playlist, its own
            // values are used. Otherwise the album cast gives null, each field falls back to
            // content, and ArtistName stays null. Type is always forced to "album".
            albumContent = new Playlist
            {
                Id = album?.Id ?? content.Id,
                ImageUrl = album?.ImageUrl ?? content.ImageUrl,
                Name = album?.Name ?? content.Name,
                Service = album?.Service ?? content.Service,
                ArtistName = album?.ArtistName,
                Type = "album"
            };
            ShowViewModel<AlbumDetailsViewModel>(new { playlistJson = JsonConvert.SerializeObject(albumContent) });
        }

        private void ShowMiniPlayerIfPlaying()
        {
            var player = Mvx.Resolve<Teltetec.Core.Domain.DeltaModule.Model.Radio.IPlayer>();

            // Shows the mini player when playback is transitioning or playing, or when paused with
            // a current track. Paused with no track, or any other state, leaves it hidden.
            if (player.PlayerState == Teltetec.Core.Domain.DeltaModule.Model.Radio.PlayerState.Transitioning ||
                player.PlayerState == Teltetec.Core.Domain.DeltaModule.Model.Radio.PlayerState.Playing ||
                (player.PlayerState == Teltetec.Core.Domain.DeltaModule.Model.Radio.PlayerState.Paused && player.GetCurrentPlayingTrack() != null))
            {
                // The Replace flag is passed so the mini player is shown using replace navigation.
                ShowViewModel<MiniPlayerViewModel>(NavigationFlags.Replace);
            }
        }

        private void FirmwareUpdatesAvailable(object sender, FirmwareUpdateEventArgs updates)
		{
			// Detaches first, so later events skip this instance until the next OnAppearing
			// subscribes it again.
			FirmwareUpdateService.UpdatesAvailable -= FirmwareUpdatesAvailable;

			if (!_firmwarePromptShown)
			{
				_firmwarePromptShown = true;

				async void promptUpdateAsync()
				{
					// The body lists the devices with updates, joined with ", ". On OK, the entire
					// event args object is serialized and handed to FirmwareUpdateViewModel.
					// Cancel does nothing, and the flag stops any further prompt from this
					// instance.
					if (await Dialog.Confirm (Translation.firmware_update_updatedialog_title, string.Format(Translation.firmware_update_updatesdialog_body, string.Join(", ", updates.Updates.Select(u => u.DeviceName))), Translation.general_ok, Translation.general_cancel)) 
					{
						string serialized = JsonConvert.SerializeObject(updates);
						ShowViewModel<FirmwareUpdateViewModel>(new { jsonUpdates = serialized });
					}
				}
				// The dialog has to be shown from the main thread, so the prompt is queued through
				// the dispatcher and not run in the event handler.
				Dispatcher.RequestMainThreadAction(promptUpdateAsync);
			}
		}		
    }
}
