/*
 * Common base for device messages: it passes the sender to MvxMessage and keeps the device the
 * message concerns.
 */
using MvvmCross.Plugins.Messenger;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public abstract class AudioDeviceMessageBase : MvxMessage
    {
        protected AudioDeviceMessageBase(object sender, AudioDevice device)
            : base(sender)
        {
            Device = device;
        }

        public AudioDevice Device { get; private set; }
    }
}
