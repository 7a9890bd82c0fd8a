namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class VolumeMessage : AudioDeviceMessageBase
    {
        public VolumeMessage(object sender, AudioDevice device, int volume) : base(sender, device)
        {
            Volume = volume;
        }

        public int Volume { get; private set; }
    }
}
