/*
 * Edits the left/right balance of a stereo speaker pair in one zone. Init picks the first
 * Left-channel and first Right-channel device in the named zone and derives the slider position
 * from their stored balances, or shows a device-lost dialog if either is missing. Moving the
 * slider maps one signed value onto both devices around a midpoint and sends a balance command to
 * each when either stored value changes.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.Navigation;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class BalanceViewModel : ViewModelBase
    {
        /// <summary>
        /// Device balance that both sides have when the slider sits at zero.
        /// </summary>
        private const int MidpointValue = 17;
        private readonly IAudioDeviceManager _audioDeviceManager;

        private AudioDevice _leftDevice;
        private AudioDevice _rightDevice;

        private float _balance;
        private float _leftValue;
        private float _rightValue;

        public BalanceViewModel(IAudioDeviceManager audioDeviceManager)
        {
            _audioDeviceManager = audioDeviceManager;

            ViewTitle = Translation.speakergroup_settings_balance;
        }

        public override bool SupportsMiniPlayer
        {
            get
            {
                return false;
            }
        }

        public float Balance
        {
            get { return _balance; }
            set
            {
                SetProperty(ref _balance, value);
                // Example: 3.4 rounds to 3, giving left 14 and right 20 on the devices while
                // LeftValue shows -3 and RightValue 3. Needs Init to have found both devices.
                var roundedBalance = (int)Math.Round(value);
                var leftValue = MidpointValue - roundedBalance;
                var rightValue = MidpointValue + roundedBalance;
                LeftValue = leftValue - MidpointValue;
                RightValue = rightValue - MidpointValue;

                // Commands go out only when a device value actually changes, so slider moves
                // within the same rounded step send nothing.
                if (leftValue != _leftDevice.Balance || rightValue != _rightDevice.Balance)
                {
                    Logger.Debug($"Balance: L={leftValue} R={rightValue}");
                    _leftDevice.Balance = leftValue;
                    _rightDevice.Balance = rightValue;
                    _audioDeviceManager.SendCommand(
                        new SetBalanceCommand(_leftDevice.Balance),
                        _leftDevice);
                    _audioDeviceManager.SendCommand(
                        new SetBalanceCommand(_rightDevice.Balance),
                        _rightDevice);
                }
            }
        }

        public float LeftValue
        {
            get { return _leftValue; }
            set { SetProperty(ref _leftValue, value); }
        }

        public float RightValue
        {
            get { return _rightValue; }
            set { SetProperty(ref _rightValue, value); }
        }

        public void Init(string soundspaceName)
        {
            var devices = _audioDeviceManager.GetDevicesInZone(soundspaceName);

            _leftDevice = devices.FirstOrDefault(d => d.ChannelState == ChannelState.Left);
            _rightDevice = devices.FirstOrDefault(d => d.ChannelState == ChannelState.Right);

            if (_leftDevice == null || _rightDevice == null)
            {
                Logger.Debug($"Init: could not fetch left or right device (L={_leftDevice?.DisplayName ?? "[null]"} R={_rightDevice?.DisplayName ?? "[null]"})");

                // After a one-second delay the dialog is raised; the task is discarded, and the
                // dialog call itself is moved to the main thread.
                var _ = Task.Run(() => Task.Delay(1000)).ContinueWith(t =>
                {
                    RaiseDeviceLostDialog();
                });
            }
            else
            {
                // Going through the Balance property here, rather than the field, also writes 17
                // to both devices and sends the commands.
                if (_leftDevice.Balance == -1 || _leftDevice.Balance == 35
                    || _rightDevice.Balance == -1 || _rightDevice.Balance == 35)
                {
                    // Handle speakers without valid balance settings
                    Balance = 0;
                }
                else
                {
                    // Only the field is set, so no commands are sent and no change is raised for
                    // Balance. Integer division truncates: L=14, R=19 gives -(-5)/2 = 2.
                    _balance = -(_leftDevice.Balance - _rightDevice.Balance) / 2;
                    LeftValue = _leftDevice.Balance - MidpointValue;
                    RightValue = _rightDevice.Balance - MidpointValue;
                }
            }
        }

        private void RaiseDeviceLostDialog()
        {
            // Choosing OK closes this view model.
            base.Dispatcher.RequestMainThreadAction(() =>
                Dialog.Show(
                    Translation.speaker_settings_devicelostdialog_title,
                    Translation.speaker_settings_devicelostdialog_body,
                    Translation.general_ok,
                    () =>
                    {
                        base.Close(this);
                    }));
        }
    }
}
