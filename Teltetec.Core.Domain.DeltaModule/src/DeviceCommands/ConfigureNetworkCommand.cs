/*
 * Builds the Set command that sends Wi-Fi settings to the device as one comma-separated string:
 * name, password, security number, then WEP key fields for WEP only, then the configuration method
 * number and DHCP flag (1 or 0).
 */
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using System.Text;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class ConfigureNetworkCommand : AudioDeviceCommand
    {
        public ConfigureNetworkCommand(WifiPoint wifiPoint, WifiConfigurationMethod configMethod = WifiConfigurationMethod.OPEN_AP) : base()
        {
            MessageType = AudioDeviceMessageType.ConfigureNetwork;
            CommandType = AudioDeviceCommandType.Set;
            var networkconfig = new StringBuilder();

            // Name and password are inserted unescaped, so a comma inside either one shifts the
            // following fields.
            networkconfig.Append($"{wifiPoint.Name},{wifiPoint.Password},{(int)wifiPoint.Security}");

            if (wifiPoint.Security != WifiSecurity.None)
            {
                if(wifiPoint.Security == WifiSecurity.WEP)
                {
                    // Writes the WEP key index and length back onto the passed WifiPoint, so the
                    // caller's object is changed as well.
                    wifiPoint.WepKeyIndex = 0x01;
                    // A 13-character password maps to 128 and a 5-character one to 64. Any other
                    // length leaves WepPasswordLength as it already was.
                    if(wifiPoint.Password.Length == 13)
                    {
                        wifiPoint.WepPasswordLength = 128;
                    }
                    else if(wifiPoint.Password.Length == 5)
                    {
                        wifiPoint.WepPasswordLength = 64;
                    }

                    networkconfig.Append($",{wifiPoint.WepKeyIndex},{wifiPoint.WepPasswordLength},{(int)wifiPoint.WepPasswordType}");
                }
            }

            // Without WEP the string is name,password,security,method,dhcp; with WEP it is
            // name,password,security,1,length,type,method,dhcp.
            networkconfig.Append($",{(int)configMethod},{((wifiPoint.DhcpMode) ? 1 : 0)}");


            MessageData = networkconfig.ToString();
        }

        /// <summary>
        /// The payload contains the network password.
        /// </summary>
        public override bool MaskMessageData { get { return true; } }
    }
}
