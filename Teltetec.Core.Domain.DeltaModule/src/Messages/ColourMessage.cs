/*
 * Carries a ColourSetting for a device through the messenger, stored exactly as given with no
 * checks.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class ColourMessage : AudioDeviceMessageBase
    {
        public ColourMessage(object sender, AudioDevice device, ColourSetting setting) :
            base(sender, device)
        {
            Setting = setting;
        }

        public ColourSetting Setting { get; private set; }
    }
}
