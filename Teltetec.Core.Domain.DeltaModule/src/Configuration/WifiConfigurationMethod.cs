/*
 * Ways to put a device on Wi-Fi; numbering starts at one, so members run 1 to 5.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Configuration
{
	public enum WifiConfigurationMethod
	{
        WAC_CONFIG = 1,
        EASY_SETUP,
		WPS_PBC,
        WPS_PIN,
        OPEN_AP
	}
}
