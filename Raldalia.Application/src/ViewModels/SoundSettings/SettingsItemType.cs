/*
 * Enumerates eleven kinds of settings items, from switches and sliders to service and profile
 * entries.
 */
namespace Raldalia.Application.ViewModels.SoundSettings
{
    public enum SettingsItemType
    {
        Default,
        Switch,
        Slider,
        TextField,
        Icon,
        Header,
        Service,
        AddService,
        Profile,
        MusicProfile,
        TwoButtons
    }
}
