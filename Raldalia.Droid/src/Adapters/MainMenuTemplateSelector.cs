/*
 * Chooses a main menu row layout per MenuItem, MainMenuSubitem for sub-menu items and MainMenuItem
 * otherwise, with the view type reused as the layout id; non-MenuItem items throw.
 */
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;


namespace Raldalia.Droid.Adapters
{
    public class MainMenuTemplateSelector : IMvxTemplateSelector
    {
        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            MenuItem menuItem = forItemObject as MenuItem;

            return menuItem.IsSubMenuItem
                ? Resource.Layout.MainMenuSubitem
                : Resource.Layout.MainMenuItem;
        }
    }
}
