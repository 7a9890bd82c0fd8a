/*
 * Carries a room setting identifier for a device; the string is stored unchanged.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class RoomMessage : AudioDeviceMessageBase
    {
        public RoomMessage(object sender, AudioDevice device, string settingId) : base(sender, device)
        {
            SettingId = settingId;
        }

        public string SettingId { get; private set; }
    }
}
