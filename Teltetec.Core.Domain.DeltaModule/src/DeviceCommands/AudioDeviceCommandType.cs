/*
 * Whether a device command is a Get (1) or a Set (2); no member is zero, so the default value is
 * unnamed.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
	public enum AudioDeviceCommandType
	{
        Get = 1,
        Set = 2,
	}
}
