/*
 * Base for screens that show one audio device: Init looks the device up by id and calls the
 * subclass's OnInitialised only when it is found. While the screen is visible it listens for
 * AudioDeviceLostMessage. If the shown device is lost, or was never found, a dialog appears whose
 * OK button closes the screen.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.SoundSettings
{
	public abstract class SpeakerInfoViewModelBase : ViewModelBase
	{
		IAudioDeviceManager _deviceManager;
		AudioDevice _device;
		MvxSubscriptionToken _messageToken;
	    private IMvxMessenger _messenger;

		protected abstract void OnInitialised();

		protected SpeakerInfoViewModelBase(IAudioDeviceManager deviceManager, IMvxMessenger messenger)
		{
			_deviceManager = deviceManager;
		    _messenger = messenger;
		}

		public override bool SupportsMiniPlayer
		{
			get { return true; }
		}

		public AudioDevice Device
		{
			get { return _device; }
			private set
			{
				_device = value;
				RaisePropertyChanged(() => Device);
			}
		}

        protected IMvxMessenger Messenger
        {
            get { return _messenger; }
        }

	    public override Task OnAppearing()
		{
			_messageToken = _messenger.Subscribe<AudioDeviceLostMessage>(OnAudioDeviceLost);
			return base.OnAppearing();
		}

		public override Task OnDisappearing()
		{
			// Uses the token saved in OnAppearing, so each disappearing must follow an appearing.
			_messenger.Unsubscribe<AudioDeviceLostMessage>(_messageToken);
			return base.OnDisappearing();
		}

		public void Init(string deviceId)
		{
			Device = _deviceManager.GetDeviceById(deviceId);
			if (Device != null)
			{
				OnInitialised();
			}
			else
			{
				// Add a minor delay before the popup appears to make it feel more deliberate
				Task.Run(() => Task.Delay(1000)).ContinueWith(t => RaiseDeviceLostDialog());
			}
		}

		void OnAudioDeviceLost(AudioDeviceLostMessage deviceLostMessage)
		{
			// Messages about other devices are ignored; the match uses ==.
			if (deviceLostMessage.Device == Device)
			{
				RaiseDeviceLostDialog();
			}
		}

		void RaiseDeviceLostDialog()
		{
				// Task continuations and messenger callbacks may run off the UI thread, so the
				// dialog is dispatched to the main thread.
				Dispatcher.RequestMainThreadAction(() => Dialog.Show(Translation.speaker_settings_devicelostdialog_title, Translation.speaker_settings_devicelostdialog_body, Translation.general_ok, () =>
				{
					Close(this);
				}));
			
		}
	}
}
