/*
 * Turns the received text into a RaldaliaAudioSource by integer cast; non-numeric text leaves
 * Source at its default value.
 */
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class SourceMessage : AudioDeviceMessageBase
	{
		public SourceMessage(object sender, AudioDevice device, string value) : base(sender, device)
		{
			var sourceInt = -1;
			if (int.TryParse(value, out sourceInt))
			{
				Source = (RaldaliaAudioSource)sourceInt;
			}
		}

		public RaldaliaAudioSource Source { get; private set; }
	}
}
