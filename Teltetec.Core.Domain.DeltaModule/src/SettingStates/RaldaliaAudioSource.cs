/*
 * Raldalia source selection; Unknown is -1, so Aux is 0 and the list counts up to Preset5 at 11.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.SettingStates
{
    public enum RaldaliaAudioSource
    {
        Unknown = -1,
        Aux,
        Bluetooth,
        WiFi,
        USB,
        Radio,
        Optical,
        HDMI,
        Preset1,
        Preset2,
        Preset3,
        Preset4,
        Preset5
    }
}
