/*
 * Message carrying one chosen WifiPoint and no other data.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;

namespace Raldalia.Core.Domain.Ftu.Model.Messages
{
    public class AudioDeviceWifiSelectedMessage
    {
        public WifiPoint WifiPoint { get; set; }
    }
}
