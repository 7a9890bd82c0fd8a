/*
 * Whether a WEP key is entered as ASCII text (0) or hexadecimal (1).
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Configuration
{
	public enum WifiWepPasswordType
	{
		ASCII=0,
        HEX=1,
	}
}
