/*
 * Wi-Fi security kinds; Unknown is -1, None is 0, and the rest count up to WEP at 4.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Configuration
{
	public enum WifiSecurity
	{
        Unknown = -1,
		None = 0,
		WPA,
		WPA2,
		WPAorWPA2,
		WEP
	}
}
