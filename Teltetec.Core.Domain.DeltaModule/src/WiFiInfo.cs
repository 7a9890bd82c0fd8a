/*
 * Wi-Fi signal strength, with a state that starts as Unknown.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class WiFiInfo
    {
        public int Rssi { get; set; }

        public WifiSignalState State { get; set; } = WifiSignalState.Unknown;
    }
}
