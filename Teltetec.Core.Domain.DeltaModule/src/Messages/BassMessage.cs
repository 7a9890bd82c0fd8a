/*
 * Carries a device's bass level as an integer, stored unchanged.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class BassMessage : AudioDeviceMessageBase
	{
		public BassMessage(object sender, AudioDevice device, int bass) : base(sender, device) => Bass = bass;

		public int Bass { get; private set; }
	}
}
