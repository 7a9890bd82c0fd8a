/*
 * Carries a device's package number as the raw string, kept unparsed.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class PackageNumberMessage : AudioDeviceMessageBase
	{
		public PackageNumberMessage(object sender, AudioDevice device, string value) : base(sender, device) => PackageNumber = value;

		public string PackageNumber { get; private set; }
	}
}
