/*
 * Carries a device's treble level as an integer, stored unchanged.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class TrebleMessage : AudioDeviceMessageBase
	{
		public TrebleMessage (object sender, AudioDevice device, int treble) : base (sender, device) => Treble = treble;

		public int Treble { get; private set; }
	}
}
