/*
 * Extracts the signal state and RSSI from Wi-Fi status text and turns the RSSI into a 0 to 100
 * quality figure.
 */
using System;
using System.Text.RegularExpressions;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class WiFiMessage : AudioDeviceMessageBase
    {
        private Regex _regex = new Regex(@"\-?\d+,(\-?\d+),(\d)/\d");
        public WiFiMessage(object sender, AudioDevice device, string wifiInfo) : base(sender, device)
        {
            // The pattern is unanchored and takes the second number as RSSI and the digit before
            // the slash as state. For "12,-60,2/4", the state is 2 and the quality is
            // 2*(-60+100)=80. An RSSI of -100 or lower gives 0, -50 or higher gives 100, and no
            // match leaves the defaults.
            var match = _regex.Match(wifiInfo);
            if(match.Success)
            {
                var state = Convert.ToInt32(match.Groups[2].Value);
                WiFiInfo.State = (WifiSignalState)state;

                var rssi = -100;
                int.TryParse(match.Groups[1].Value, out rssi);

                // https://stackoverflow.com/questions/15797920/how-to-convert-wifi-rssi-quality-as-percentage
                WiFiInfo.Rssi = Math.Min(Math.Max(2 * (rssi + 100), 0), 100);
            }
        }

        public WiFiInfo WiFiInfo { get; private set; } = new WiFiInfo();
    }
}
