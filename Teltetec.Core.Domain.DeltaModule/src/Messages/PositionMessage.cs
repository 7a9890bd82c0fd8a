/*
 * Sets Adaptive true only when the received position value is exactly "3".
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class PositionMessage : AudioDeviceMessageBase
	{
		public PositionMessage(object sender, AudioDevice device, string value) : base(sender, device) => Adaptive = value == "3";

		public bool Adaptive { get; private set; }
	}
}
