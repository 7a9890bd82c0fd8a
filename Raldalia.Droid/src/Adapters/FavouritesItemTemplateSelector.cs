/*
 * Maps every favourites item to the PlaylistRow layout, using the view type directly as the layout
 * id to inflate.
 */
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Favourites;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace Raldalia.Droid.Adapters
{
    public class FavouritesItemTemplateSelector : IMvxTemplateSelector
    {
        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }

        public int GetItemViewType(object forItemObject)
        {
            return Resource.Layout.PlaylistRow;
        }
    }
}
