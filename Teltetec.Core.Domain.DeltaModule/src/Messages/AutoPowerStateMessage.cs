/*
 * Carries an auto-power-off report for a device; AutoPowerOff is true only when the raw data is
 * exactly "10".
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class AutoPowerStateMessage : AudioDeviceMessageBase
	{
		const string AutoPowerOffTime = "10";

		public AutoPowerStateMessage (object sender, AudioDevice device, string data) : base(sender, device) =>
			AutoPowerOff = data == AutoPowerOffTime;

		public bool AutoPowerOff { get; private set; }
	}
}
