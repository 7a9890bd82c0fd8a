/*
 * Bindable per-device state for a soundspace layout. It holds identity, display image and assigned
 * channel type, plus separate availability values for the left, centre and right channels and a
 * dragging flag. Every setter goes through SetProperty so bound views refresh on change. Clone
 * produces an independent instance carrying the layout values but not the dragging flag. ToString
 * gives a short label of name and channel type.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Core.Domain.SoundspaceSelection
{
    public class SoundspaceDeviceState : MvxNotifyPropertyChanged
    {
        #region Members

        private string _deviceId;
        private string _deviceDisplayName;
        private bool _isDragging;
        private AudioDeviceImage _deviceImage;
        private SoundspaceChannelType _channelType;
        /// <summary>
        /// Three independent availability values, one per channel position. Nothing here ties them
        /// to ChannelType or to each other.
        /// </summary>
        private SoundspaceChannelAvailability _leftChannelAvailability;
        private SoundspaceChannelAvailability _centreChannelAvailability;
        private SoundspaceChannelAvailability _rightChannelAvailability;

        #endregion

        #region public Properties

        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        public string DeviceDisplayName
        {
            get { return _deviceDisplayName; }
            set { SetProperty(ref _deviceDisplayName, value); }
        }

        public AudioDeviceImage DeviceImage
        {
            get { return _deviceImage; }
            set { SetProperty(ref _deviceImage, value); }
        }

        public SoundspaceChannelType ChannelType
        {
            get { return _channelType; }
            set { SetProperty(ref _channelType, value); }
        }

        public SoundspaceChannelAvailability LeftChannelAvailability
        {
            get { return _leftChannelAvailability; }
            set { SetProperty(ref _leftChannelAvailability, value); }
        }

        public SoundspaceChannelAvailability RightChannelAvailability
        {
            get { return _rightChannelAvailability; }
            set { SetProperty(ref _rightChannelAvailability, value); }
        }

        public SoundspaceChannelAvailability CentreChannelAvailability
        {
            get { return _centreChannelAvailability; }
            set { SetProperty(ref _centreChannelAvailability, value); }
        }

        /// <summary>
        /// Not copied by Clone, so copies always start with IsDragging false.
        /// </summary>
        public bool IsDragging
        {
            get { return _isDragging; }
            set { SetProperty(ref _isDragging, value); }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The object initializer sets the new instance's properties through SetProperty, but
        /// nothing is subscribed to it yet. IsDragging is left out. DeviceImage is assigned as it
        /// is rather than cloned. Changing properties on the copy does not touch the original.
        /// </summary>
        public SoundspaceDeviceState Clone()
        {
            var state = new SoundspaceDeviceState
            {
                DeviceId = DeviceId,
                DeviceDisplayName = DeviceDisplayName,
                DeviceImage = DeviceImage,
                ChannelType = ChannelType,
                LeftChannelAvailability = LeftChannelAvailability,
                CentreChannelAvailability = CentreChannelAvailability,
                RightChannelAvailability = RightChannelAvailability
            };

            return state;
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Formats as "<name> [<channel type>]". A null DeviceDisplayName leaves the part
            // before the bracket empty.
            return string.Format("{0} [{1}]", DeviceDisplayName, ChannelType);
        }

        #endregion
    }
}
