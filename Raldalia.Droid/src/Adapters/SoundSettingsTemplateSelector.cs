/*
 * Maps each settings item to a layout id that is used directly as its view type, so turning a view
 * type back into a layout returns it unchanged.
 */
using Raldalia.Application.ViewModels.SoundSettings;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace Raldalia.Droid.Adapters
{
    public class SoundSettingsTemplateSelector : IMvxTemplateSelector
    {
        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            // Expects a SettingsItem: a null or any other object makes the as-cast null and this
            // throws; unlisted types get the generic setting layout.
            switch ((forItemObject as SettingsItem).SettingType)
            {
                case SettingsItemType.Header:
                    return Resource.Layout.item_sound_profile_header;
                case SettingsItemType.MusicProfile:
                    return Resource.Layout.item_sound_profile_section;
                case SettingsItemType.Switch:
                    return Resource.Layout.item_sound_profile_sound_setting;
                case SettingsItemType.TwoButtons:
                    return Resource.Layout.item_sound_profile_button;
                default:
                    return Resource.Layout.item_sound_profile_setting;
            }
        }
    }
}
