/*
 * Carries a device's balance value, stored as given with no range check.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class BalanceMessage : AudioDeviceMessageBase
	{
		public BalanceMessage(object sender, AudioDevice device, int value) : base(sender, device) => Balance = value;

		public int Balance { get; private set; }
	}
}
