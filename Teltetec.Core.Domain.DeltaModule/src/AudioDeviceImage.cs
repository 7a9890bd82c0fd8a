/*
 * Device model identifiers; zero is Unknown, so an unset field reads as an unidentified model.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum AudioDeviceImage
	{
		Unknown = 0,
		SoundSpace = 1,
		EvraniaUnknown = 2,
		EvraniaZipp = 3,
		EvraniaZippMini = 4,
		RaldaliaUnknown = 5,
		RaldaliaMusic1 = 6,
		RaldaliaMusic3 = 7,
		RaldaliaMusic5 = 8,
		RaldaliaMusic7 = 9,
	}
}
