/*
 * Reports adaptive loudness, which is true only when the raw data is exactly "1".
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class LoudnessMessage : AudioDeviceMessageBase
	{
		public LoudnessMessage(object sender, AudioDevice device, string data) : base(sender, device) =>
		Adaptive = data == "1";

		public bool Adaptive { get; private set; }
	}
}
