/*
 * Lets the user register or unregister audio devices against their account. On appearing it merges
 * the locally connected devices with the account's owned devices into one list, puts unregistered
 * entries first and preselects the first entry. While the screen is visible it listens to the
 * device manager's collection and appends newly connected devices. The register command toggles
 * ownership of the selected device through the API, and when registering it first tries to send
 * the device's IP location. ButtonText follows the selected device's IsRegistered flag and is
 * raised by hand after each selection or ownership change.
 */
namespace Raldalia.Application.ViewModels.Registration
{
    using Teltetec.Core.Domain.DeltaModule.Api;
    using Teltetec.Core.Domain.DeltaModule.Model;
    using Teltetec.Core.Infrastructure.Api;
    using Teltetec.Core.Infrastructure.Utilities;
    using Raldalia.Core.Domain.SoundspaceSelection;
    using Raldalia.Core.Domain.Strings;
    using MvvmCross.Core.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class RegisterProductsViewModel : ViewModelBase
    {
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IApi _api;

        private MvxCommand<CandidateDevice> _selectedDeviceCommand;
        private MvxAsyncCommand _registerDeviceCommand;
        private CandidateDevice _selectedDevice;
        private bool _isEmpty;
        private IpLookupInfo _ipLookupInfo;

        public MvxObservableCollection<CandidateDevice> ConnectedDevices { get; } = new MvxObservableCollection<CandidateDevice>();

        public RegisterProductsViewModel(IAudioDeviceManager deviceManager, IApi api)
        {
            _deviceManager = deviceManager;
            _api = api;
        }

        public override bool SupportsMiniPlayer => true;

        public CandidateDevice SelectedDevice
        {
            get => _selectedDevice;
            set => SetProperty(ref _selectedDevice, value);
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetProperty(ref _isEmpty, value);
        }

        public string ButtonText
        {
            // With no selection it shows the unregistered label.
            get => _selectedDevice != null && _selectedDevice.IsRegistered ? Translation.speakerregistration_registered_CTA : Translation.speakerregistration_unregistered_CTA;
        }

        public MvxCommand<CandidateDevice> SelectedDeviceCommand => _selectedDeviceCommand ?? (_selectedDeviceCommand = new MvxCommand<CandidateDevice>(OnDeviceSelectedCommand));
        public MvxAsyncCommand RegisterDeviceCommand => _registerDeviceCommand ?? (_registerDeviceCommand = new MvxAsyncCommand(OnRegisterDeviceCommand));

        public void Init()
        {
            ViewTitle = Translation.speakerregistration_link1;
        }

        public override async Task OnAppearing()
        {
            IsBusy = true;

            await base.OnAppearing();

            // Paired with the removal in OnDisappearing. An appearance without a matching
            // disappearance would attach the handler twice.
            _deviceManager.Devices.CollectionChanged += OnDeviceCollectionChanged;

            var registeredDeviceList = await _api.MakeRequest<GetOwnedDevicesApiRequest, List<RegisteredDevice>>();

            // find connected devices
            var deviceList = new List<CandidateDevice>();
            // Every connected device starts as unregistered. The loop below flips to true each one
            // that the account owns.
            deviceList.AddRange(_deviceManager.GetDevicesExcept(string.Empty).Select(x => new CandidateDevice(x) { IsRegistered = false }));

            // update existing connected/registered, or add registered
            if (registeredDeviceList != null)
            {
                foreach (var device in registeredDeviceList)
                {
                    // Ids are compared case-insensitively, so an owned "ABC1" marks a connected
                    // "abc1" as registered. Owned devices that are not connected are appended from
                    // the API data instead.
                    var match = deviceList.FirstOrDefault(x => x.DeviceId.Equals(device.DeviceId, StringComparison.OrdinalIgnoreCase));
                    if (match != null)
                    {
                        match.IsRegistered = true;
                    }
                    else
                    {
                        deviceList.Add(new CandidateDevice
                        {
                            DeviceDisplayName = device.DisplayName,
                            DeviceType = device.DeviceType,
                            DeviceImage = device.DeviceImage,
                            SerialNumber = device.SerialNumber,
                            DeviceId = device.DeviceId,
                            IsRegistered = true
                        });
                    }
                }
            }

            InvokeOnMainThread(() =>
            {
                // sort unregistered devices to top
                ConnectedDevices.ReplaceWith(deviceList.OrderBy(x => x.IsRegistered));

                if (ConnectedDevices.Count > 0)
                {
                    // Goes through the selection handler so that ButtonText is raised as well.
                    OnDeviceSelectedCommand(ConnectedDevices[0]);
                }

                IsEmpty = ConnectedDevices.Count == 0;
            });

            IsBusy = false;
        }

        public override async Task OnDisappearing()
        {
            _deviceManager.Devices.CollectionChanged -= OnDeviceCollectionChanged;

            await base.OnDisappearing();
        }

        private void OnDeviceSelectedCommand(CandidateDevice device)
        {
            SelectedDevice = device;
            // ButtonText has no backing field, so its change has to be raised here and again after
            // each register or unregister attempt.
            RaisePropertyChanged(() => ButtonText);
        }

        private async Task OnRegisterDeviceCommand()
        {
            IsBusy = true;

            // self registration
            if (!_selectedDevice.IsRegistered)
            {
                // Filled only by the error callback. If the callback never runs it stays null, and
                // the dialog below then shows the generic text.
                ApiErrorInfo<OwnDeviceApiRequest.Error> error = null;

                // attempt to push device settings to device before registration
                await TryUpdateDeviceInfo(_selectedDevice.DeviceId);

                var result = await _api.MakeRequest<OwnDeviceApiRequest, bool, ApiErrorInfo<OwnDeviceApiRequest.Error>>(req =>
                {
                    req.DeviceId = _selectedDevice.DeviceId;
                }, 
                err => error = err);

                if (result)
                {
                    // Only the local flag changes. The list is not re-sorted, so the entry keeps
                    // its position.
                    _selectedDevice.IsRegistered = true;
                }
                else
                {
                    // Only DeviceAlreadyOwned gets its own message. Any other error, or a missing error,
                    // shows the generic text.
                    Dialog.Show(Translation.ftu_register_failed_messagetitle,
                        error?.Error == OwnDeviceApiRequest.Error.DeviceAlreadyOwned ? Translation.speakerregistration_alreadyowned_body : Translation.ftu_register_unknownerror,
                        Translation.general_ok);
                }
            }
            else
            {
                // Any failure to remove ownership shows the generic message; the captured error is
                // not inspected.
                ApiErrorInfo<RemoveDeviceOwnershipApiRequest.Error> error = null;

                var result = await _api.MakeRequest<RemoveDeviceOwnershipApiRequest, bool, ApiErrorInfo<RemoveDeviceOwnershipApiRequest.Error>>(req =>
                {
                    req.DeviceId = _selectedDevice.DeviceId;
                }, 
                err => error = err);

                if (result)
                {
                    _selectedDevice.IsRegistered = false;
                }
                else
                {
                    Dialog.Show(Translation.ftu_register_failed_messagetitle,
                        Translation.ftu_register_unknownerror,
                        Translation.general_ok);
                }
            }

            // Raised after both success and failure, so the label always matches the current flag.
            RaisePropertyChanged(() => ButtonText);
            IsBusy = false;
        }

        /// <summary>
        /// Only adds entries: devices that disconnect stay in the list. Ids are matched
        /// case-insensitively against entries already shown. For example, with connected "a" and
        /// "b" and a list holding "A", only "b" is added, marked unregistered. An owned-only entry
        /// with the same id also blocks a duplicate.
        /// </summary>
        private void OnDeviceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var notOwned =
                _deviceManager.GetDevicesExcept(string.Empty).Where(x => !ConnectedDevices.Any(d => string.Equals(d.DeviceId, x.Id, StringComparison.OrdinalIgnoreCase)));

            foreach (var device in notOwned)
            {
                ConnectedDevices.Add(new CandidateDevice(device) { IsRegistered = false });
            }

            IsEmpty = ConnectedDevices.Count == 0;
        }

        /// <summary>
        /// The IP lookup is cached in a field for the life of this view model. A null lookup result
        /// is requested again on the next registration. The result of RegisterDeviceApiRequest is
        /// ignored, so registration continues whatever happens here.
        /// </summary>
        private async Task TryUpdateDeviceInfo(string deviceId)
        {
            // cache the ipinfo response for use later
            if (_ipLookupInfo == null)
            {
                _ipLookupInfo = await _api.MakeRequest<IpMapApiRequest, IpLookupInfo>();
            }

            // Only connected devices are searched. For an owned-only device that is not connected,
            // the settings request and the location registration are both skipped.
            var audioDevice = _deviceManager.GetDevicesExcept(string.Empty).FirstOrDefault(d => string.Equals(d.Id, deviceId, StringComparison.OrdinalIgnoreCase));

            // if we have both the ipinfo and device
            if (audioDevice != null && _ipLookupInfo != null)
            {
                // try to update the device with missing info
                _deviceManager.RequestMissingDeviceSettings(audioDevice);

                // register the device with ip location
                await _api.MakeRequest<RegisterDeviceApiRequest, string>(req =>
                {
                    req.Device = audioDevice;
                    req.IpLookupInfo = _ipLookupInfo;
                });
            }
        }
    }
}
