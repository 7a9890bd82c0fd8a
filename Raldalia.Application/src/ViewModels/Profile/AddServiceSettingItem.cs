/*
 * Settings row of the AddService type that runs the given command; Name mirrors the title and
 * IsSignedIn is always false.
 */
using System.Windows.Input;
using Raldalia.Application.ViewModels.SoundSettings;

namespace Raldalia.Application.ViewModels.Profile
{
    public class AddServiceSettingItem : SettingsItem
    {
        public AddServiceSettingItem(string title, ICommand command) : base(title, null, command, true)
        {
            SettingType = SettingsItemType.AddService;
        }

        public string Name => Title;
        public bool IsSignedIn => false;
    }
}
