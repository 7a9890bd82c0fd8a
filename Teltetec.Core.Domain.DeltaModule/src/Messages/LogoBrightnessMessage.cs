/*
 * Carries a device's logo brightness as the raw string received, without parsing.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class LogoBrightnessMessage : AudioDeviceMessageBase
	{
		public LogoBrightnessMessage(object sender, AudioDevice device, string brightness) : base(sender, device) => Brightness = brightness;

		public string Brightness { get; private set; }
	}
}
