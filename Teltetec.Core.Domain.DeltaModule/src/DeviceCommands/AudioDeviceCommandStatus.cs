/*
 * Result of a device command; zero is Invalid, so an unset status never reads as Success.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
	public enum AudioDeviceCommandStatus
	{
		Invalid=0,
		Success=1,
		Error=2,
        DeviceNotReady=3,
	}
}
