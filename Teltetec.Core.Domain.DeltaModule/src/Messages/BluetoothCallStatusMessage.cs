/*
 * Maps a device's call-status text onto an enum. Exactly "1" means a Bluetooth call, "0" means
 * normal, and any other text leaves CallStatus at Unknown.
 */
using System;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class BluetoothCallStatusMessage : AudioDeviceMessageBase
    {
        public BluetoothCallStatusMessage(object sender, AudioDevice device, string statusString) : base(sender, device)
        {
            // Ordinal comparison, so " 1" or "01" fall through to Unknown; a null string throws
            // here.
            if (statusString.Equals("1", StringComparison.Ordinal))
            {
                CallStatus = Status.BluetoothCall;
            }
            else if (statusString.Equals("0", StringComparison.Ordinal))
            {
                CallStatus = Status.Normal;
            }
        }

        public enum Status
        {
            Unknown = -1,
            Normal = 0,
            BluetoothCall = 1
        }

        public Status CallStatus { get; private set; } = Status.Unknown;

    }
}
