/*
 * Bindable model of one audio device offered for selection. Each setter goes through SetProperty,
 * which raises property-changed notifications for bound views. Identifying fields can be copied
 * from an AudioDevice. Selection and registration flags sit alongside them, and registration
 * starts as true.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Core.Domain.SoundspaceSelection
{
    public class CandidateDevice : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every field at its default, except IsRegistered, which its field initializer sets
        /// to true.
        /// </summary>
        public CandidateDevice()
        {
        }

        /// <summary>
        /// Copies the device's values once at construction, and the candidate does not follow later
        /// changes to the device. A null device throws. A null ModuleName leaves DeviceType null.
        /// </summary>
        public CandidateDevice(AudioDevice device)
        {
            DeviceId = device.Id;
            DeviceDisplayName = device.DisplayName;
            DeviceImage = device.DisplayImage;
            SerialNumber = device.SerialNumber;
            DeviceType = device.ModuleName?.DisplayName;
        }

        #region Members

        private string _deviceId;
        private string _deviceDisplayName;
        private string _serialNumber;
        /// <summary>
        /// Not set by either constructor, so a new candidate always starts unselected.
        /// </summary>
        private bool _isSelected;
        private AudioDeviceImage _deviceImage;
        private string _deviceType;

        #endregion

        #region Properties

        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        public string DeviceDisplayName
        {
            get { return _deviceDisplayName; }
            set { SetProperty(ref _deviceDisplayName, value); }
        }

        public string DeviceType
        {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value); }
        }

        public AudioDeviceImage DeviceImage
        {
            get { return _deviceImage; }
            set { SetProperty(ref _deviceImage, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsRegistered { get { return _isRegistered; } set { SetProperty(ref _isRegistered, value); } }

        /// <summary>
        /// The initializer runs under both constructors, so every new candidate starts registered
        /// until IsRegistered is set to false.
        /// </summary>
        private bool _isRegistered = true;

        #endregion
    }
}
