/*
 * Reports whether a playback control command succeeded, which holds only when the result code is
 * 1.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class SourcePlaybackControlMessage : AudioDeviceMessageBase
	{
		public SourcePlaybackControlMessage(object sender, AudioDevice device, int result) : base(sender, device) => 
				Succeeded = result == 1;

		public bool Succeeded { get; private set; }
	}
}
