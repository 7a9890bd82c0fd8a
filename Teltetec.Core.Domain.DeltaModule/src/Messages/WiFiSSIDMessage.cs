/*
 * Carries the Wi-Fi network name reported by a device, stored as given.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class WiFiSSIDMessage : AudioDeviceMessageBase
	{
		public WiFiSSIDMessage(object sender, AudioDevice device, string ssid) : base(sender, device) => SSID = ssid;

		public string SSID { get; private set; }
	}
}
