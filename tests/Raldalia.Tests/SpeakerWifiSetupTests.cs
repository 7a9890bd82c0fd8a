using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The Wi-Fi setup job: networks scanned by the phone are offered to the speaker with their security.
    /// </summary>
    public class SpeakerWifiSetupTests
    {
        [Theory]
        [InlineData("[WPA-PSK-CCMP][WPA2-PSK-CCMP][ESS]", WifiSecurity.WPAorWPA2)]
        [InlineData("[WPA2-PSK-CCMP][ESS]", WifiSecurity.WPA2)]
        [InlineData("[WEP][ESS]", WifiSecurity.WEP)]
        [InlineData(null, WifiSecurity.None)]
        public void ScannedCapabilitiesGiveTheNetworkSecurity(string capabilities, WifiSecurity expected)
        {
            var network = new WifiPoint("Home");

            network.ParseCapabilities(capabilities);

            Assert.Equal(expected, network.Security);
        }
    }
}
