/*
 * Carries a device's brightness setting as the raw string, without parsing or validation.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class BrightnessMessage : AudioDeviceMessageBase
	{
		public BrightnessMessage(object sender, AudioDevice device, string brightness) : base(sender, device) => Brightness = brightness;

		public string Brightness { get; private set; }
	}
}
