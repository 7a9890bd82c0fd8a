/*
 * Serves as the shared base for detail pages. Services are resolved from the MvvmCross container
 * on first use, and each command is built on first read and then reused. OnAppearing derives
 * launcher mode, the subtitle and preset visibility from ServiceAccount, so subclasses must set
 * that account before calling it. Playback goes through ShowLauncherPromptIfRequired, which may
 * show a one-time dialog and records that a launcher was used. CheckLauncherPlayback later relies
 * on that record to ask playing devices for play data, and a matching reply makes that device
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.CoreTypes;
using Raldalia.Core.Domain.Details.Model;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.Details
{
	public abstract class DetailsViewModelBase : ViewModelBase
	{
		#region Private fields

		private ITasty _taste;
		private IConfigManager _configManager;
		private IServiceAccounts _serviceAccounts;
		private ILauncherMessageStateRepository _launcherMessageRepo;

		private IAudioDeviceManager _deviceManager;
		private IRadioPlayer _player;
		private IMvxMessenger _messenger;

		private string _title;
		private string _subTitle;
		private Uri _imageUri;
		private bool _isFavourite;
		private bool _isLauncherService;
		private bool _showAddToPreset;

		/// <summary>
		/// Set once launcher playback has started, either directly or from the dialog button. It is
		/// never cleared here and is read only by CheckLauncherPlayback.
		/// </summary>
		private bool _launcherLaunched;
		/// <summary>
		/// Held only while a play data reply is awaited. The null check in CheckLauncherPlayback
		/// keeps it to one subscription, and the handler disposes and clears it.
		/// </summary>
		private IDisposable _playDataSubscription;

		private MvxAsyncCommand _playCommand;
		private MvxAsyncCommand<ServiceContent> _albumSelectedCommand;
		private MvxAsyncCommand<ServiceContent> _trackSelectedCommand;
		private MvxAsyncCommand<Playlist> _playlistSelectedCommand;
		private MvxAsyncCommand<Artist> _artistSelectedCommand;
		private MvxAsyncCommand<LoadMorePlaceholder> _loadMoreCommand;
		private MvxAsyncCommand _favouriteCommand;
		private MvxCommand<object> _itemSelectedCommand;
		private MvxCommand _addToPresetCommand;

		#endregion

		public override bool SupportsMiniPlayer => true;

		public string Title
		{
			get { return _title; }
			set
			{
				SetProperty(ref _title, value);
			}
		}

		public string SubTitle
		{
			get { return _subTitle; }
			private set
			{
				SetProperty(ref _subTitle, value);
			}
		}

		public Uri ImageUri
		{
			get { return _imageUri; }
			set
			{
				SetProperty(ref _imageUri, value);
			}
		}

		public bool IsFavourite
		{
			get { return _isFavourite; }
			set
			{
				SetProperty(ref _isFavourite, value);
			}
		}

		public bool IsLauncherService
		{
			get { return _isLauncherService; }
			set { SetProperty(ref _isLauncherService, value); }
		}

		public bool ShowAddToPreset
		{
			get { return _showAddToPreset; }
			set { SetProperty(ref _showAddToPreset, value); }
		}

		public MvxAsyncCommand PlayCommand => _playCommand ?? (_playCommand = new MvxAsyncCommand(OnPlay));

		public MvxAsyncCommand<ServiceContent> AlbumSelectedCommand => _albumSelectedCommand ?? (_albumSelectedCommand = new MvxAsyncCommand<ServiceContent>(OnAlbumSelected));

		public MvxAsyncCommand<ServiceContent> TrackSelectedCommand => _trackSelectedCommand ?? (_trackSelectedCommand = new MvxAsyncCommand<ServiceContent>(OnTrackSelected));

		public MvxAsyncCommand<Playlist> PlaylistSelectedCommand => _playlistSelectedCommand ?? (_playlistSelectedCommand = new MvxAsyncCommand<Playlist>(OnPlaylistSelected));

		public MvxAsyncCommand<Artist> ArtistSelectedCommand => _artistSelectedCommand ?? (_artistSelectedCommand = new MvxAsyncCommand<Artist>(OnArtistSelected));

		public MvxAsyncCommand<LoadMorePlaceholder> LoadMoreCommand => _loadMoreCommand ?? (_loadMoreCommand = new MvxAsyncCommand<LoadMorePlaceholder>(OnLoadMore));

		public MvxCommand<object> ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<object>(OnItemSelectedCommand));

		public MvxAsyncCommand FavouriteCommand => _favouriteCommand ?? (_favouriteCommand = new MvxAsyncCommand(OnFavouriteCommand));

        public MvxCommand AddToPresetCommand => _addToPresetCommand ?? (_addToPresetCommand = new MvxCommand(OnAddToPresetCommandLauncherCheck));

		/// <summary>
		/// Null when no account matched. The launcher texts read it without a null check, but they
		/// are used only in launcher mode, which requires a non-null account.
		/// </summary>
		protected ServiceAccount ServiceAccount { get; set; }

		protected ILauncherMessageStateRepository LauncherMessageRepo => _launcherMessageRepo ?? (_launcherMessageRepo = Mvx.Resolve<ILauncherMessageStateRepository>());

		protected abstract string StandardSubtitleText { get; }

		protected abstract string LauncherSubtitleText { get; }

		#region Services

		protected ITasty Tasty => _taste ?? (_taste = Mvx.Resolve<ITasty>());

		protected IConfigManager ConfigManager => _configManager ?? (_configManager = Mvx.Resolve<IConfigManager>());

		protected IServiceAccounts ServiceAccounts => _serviceAccounts ?? (_serviceAccounts = Mvx.Resolve<IServiceAccounts>());

		protected IAudioDeviceManager DeviceManager=> _deviceManager ?? (_deviceManager = Mvx.Resolve<IAudioDeviceManager>());

		protected IRadioPlayer RadioPlayer => _player ?? (_player = Mvx.Resolve<IRadioPlayer>());

		protected IMvxMessenger Messenger => _messenger ?? (_messenger = Mvx.Resolve<IMvxMessenger>());

		#endregion

		protected virtual bool CanHaveLauncherBehaviour => true;

		protected virtual string LauncherMessageBodyText
			=> string.Format(Translation.details_launcher_dialog_genericbody, ServiceAccount.Name);

		protected virtual bool RequiresServiceAccount => true;

		protected virtual bool SupportsSpotifyPresets => true;

		public override async Task OnAppearing()
		{
			// For example, an account with PlaybackUsesLauncher true and RemotePlaybackSupported
			// false gives launcher mode and the launcher subtitle. If remote playback is
			// supported, the standard subtitle is kept.
			IsLauncherService = CanHaveLauncherBehaviour && ServiceAccount != null && ServiceAccount.PlaybackUsesLauncher;
			var supportsRemotePlayback = ServiceAccount != null && ServiceAccount.RemotePlaybackSupported;

            SubTitle = IsLauncherService && !supportsRemotePlayback ? LauncherSubtitleText : StandardSubtitleText;
		    // Launcher services hide add-to-preset, except the "spotify" service when the subclass
		    // supports its presets.
		    ShowAddToPreset = !IsLauncherService || (ServiceAccount?.ServiceId == "spotify" && SupportsSpotifyPresets);
			await base.OnAppearing();
		}

		/// <summary>
		/// Does nothing until a launcher playback has been recorded. Repeated calls add no further
		/// subscriptions but send the request again.
		/// </summary>
		public void CheckLauncherPlayback()
		{
			if (_launcherLaunched)
			{
				if (ServiceAccount?.ServiceId == "spotify" && SupportsSpotifyPresets)
				{
					_playDataSubscription = _playDataSubscription ?? Messenger.Subscribe<PlayDataMessage>(OnPlayDataMessageReceived);

					// Send a play data request to any device that is playing at the moment.
					// This will send a request only to the device that is playing, if no device playing no message is sent to device.
					foreach (var device in DeviceManager.GetDevicesExcept(string.Empty).Where(d => d.PlayingState == PlayingState.Playing))
					    DeviceManager.SendCommand(new GetPlayDataCommand(), device);
				}
			}
		}

		#region Private methods

		/// <summary>
		/// getAccountAction picks one account from the list, and a null result leaves
		/// ServiceAccount null.
		/// </summary>
		protected async Task SetupServiceAccount(Func<List<ServiceAccount>, ServiceAccount> getAccountAction)
		{
			var accounts = await ServiceAccounts.GetServices();
            ServiceAccount = getAccountAction(accounts);
		}

		/// <summary>
		/// Subclasses can override this pair to track a different seen flag on the same stored
		/// state.
		/// </summary>
		protected virtual bool HasSeenMessage(LauncherMessageState state) => state.HasSeenGenericMessage;

		protected virtual void SetMessageState(LauncherMessageState state) => state.HasSeenGenericMessage = true;

		/// <summary>
		/// Trace for a launcher service without remote playback where canPlay is true and the
		/// prompt is unseen: the state is saved as seen and the dialog is shown. continueAction
		/// then runs only from the button callback, and the method returns without it. Non-launcher
		/// services, or accounts where RemotePlaybackSupported is not false, go straight to
		/// continueAction.
		/// </summary>
		protected async Task ShowLauncherPromptIfRequired(Func<bool> canPlay, Func<Task> continueAction)
		{
			if (IsLauncherService)
			{
				if (ServiceAccount?.RemotePlaybackSupported == false)
				{
					if (canPlay())
					{
						var preferences = await LauncherMessageRepo.Load();
						// A missing stored state counts as nothing seen.
						preferences = preferences ?? new LauncherMessageState();

						if (!HasSeenMessage(preferences))
						{
							var header = string.Format(Translation.details_launcher_dialog_heading, ServiceAccount.Name);
							var body = LauncherMessageBodyText;

							// Saved before the dialog appears, so the prompt counts as seen even
							// if its button is never pressed.
							SetMessageState(preferences);
							await LauncherMessageRepo.Save(preferences);

							Dialog.Show(header, body, Translation.details_launcher_dialog_buttontext, async () =>
							{
								_launcherLaunched = true;
								await continueAction();
							});

							return;
						}
					}

					// Reached when the prompt was seen before or when canPlay returned false; both
					// cases still record a launcher playback.
					_launcherLaunched = true;
				}
			}

			await continueAction();
		}

		/// <summary>
		/// The default handlers for play, track and load-more only log a warning. The album,
		/// playlist and artist handlers navigate to the matching details page.
		/// </summary>
		protected virtual Task OnPlay()
		{
			Logger.Warning($"{GetType().Name}.OnPlay() is not implemented");
			return Task.FromResult(0);
		}

		protected virtual Task OnAlbumSelected(ServiceContent content)
		{
			ShowAlbumDetails(content);
			return Task.FromResult(0);
		}

		protected virtual Task OnTrackSelected(ServiceContent content)
		{
			Logger.Warning($"{GetType().Name}.OnTrackSelected() is not implemented");
			return Task.FromResult(0);
		}

		protected virtual Task OnPlaylistSelected(Playlist playlist)
		{
			ShowPlaylistDetails(playlist);
			return Task.FromResult(0);
		}

		protected virtual Task OnArtistSelected(Artist artist)
		{
			ShowArtistDetails(artist);
			return Task.FromResult(0);
		}

		protected virtual Task OnLoadMore(LoadMorePlaceholder placeholder)
		{
			Logger.Warning($"{GetType().Name}.OnLoadMore() is not implemented");
			return Task.FromResult(0);
		}

		/// <summary>
		/// IsFavourite flips before the subclass call, so the view updates at once. The flag is not
		/// reverted if that call throws.
		/// </summary>
		protected virtual async Task OnFavouriteCommand()
		{
			if (IsFavourite)
			{
				IsFavourite = false;
				await DoUnfavourite();
			}
			else
			{
				IsFavourite = true;
				await DoFavourite();
			}
		}

		protected virtual Task DoFavourite()
		{
			// no-op, override to do something
			return Task.FromResult(0);
		}

		protected virtual Task DoUnfavourite()
		{
			// no-op, override to do something
			return Task.FromResult(0);
		}

		protected virtual void OnAddToPresetCommand()
		{
			Logger.Warning($"{GetType().Name}.OnAddToPresetCommand() is not implemented");
		}

		protected virtual void OnItemSelectedCommand(object item)
		{
		}

		private void OnAddToPresetCommandLauncherCheck()
		{
            // Uses the same "spotify" condition as ShowAddToPreset: such launcher services open
            // the preset popup, and all others use the subclass handler.
            if (IsLauncherService && (ServiceAccount?.ServiceId == "spotify" && SupportsSpotifyPresets))
			{
                ShowViewModel<SpotifyPresetPopupViewModel>();
			}
			else
			{
				OnAddToPresetCommand();
			}
		}

	    /// <summary>
	    /// Replies from other providers are ignored, and the subscription stays active for a later
	    /// reply.
	    /// </summary>
	    private void OnPlayDataMessageReceived(PlayDataMessage msg)
	    {
			// Current we only support Spotify
	        if (msg.Provider == "spotify")
	        {
				// Clearing the field after disposing lets a later CheckLauncherPlayback subscribe
				// again.
				_playDataSubscription.Dispose();
				_playDataSubscription = null;

				Logger.Debug($"Device '{msg.Device.DisplayName} is playing Spotify content '{msg.Title}'");
				RadioPlayer.SetCurrentDevice(msg.Device, false);
			}
	    }

		#endregion
	}
}
