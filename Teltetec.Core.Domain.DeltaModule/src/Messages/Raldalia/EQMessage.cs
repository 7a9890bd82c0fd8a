/*
 * Carries a device's equalizer setting as the raw string received.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages.Raldalia
{
	public class EQMessage : AudioDeviceMessageBase
	{
		public EQMessage (object sender, AudioDevice device, string eq) : base(sender, device) => EQ = eq;

		public string EQ { get; private set; }
	}
}
