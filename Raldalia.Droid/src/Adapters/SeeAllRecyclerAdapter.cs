/*
 * Shows see-all items, with playlists as grid cells, other content as song rows and a load-more
 * placeholder as a loading row. Every row runs ItemClick, and the placeholder's row hands the
 * placeholder to the injected load command.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.DroidHelpers.Controls;
using Raldalia.Core.Domain.CoreTypes;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System;
using System.Threading.Tasks;

namespace Raldalia.Droid.Adapters
{
    public class SeeAllRecyclerAdapter : BaseRecyclerAdapter
    {
        private readonly MvxAsyncCommand<LoadMorePlaceholder> _loadMoreCommand;

        public SeeAllRecyclerAdapter(
            IMvxAndroidBindingContext bindingContext,
            MvxAsyncCommand<LoadMorePlaceholder> loadMoreCommand) : base(bindingContext)
        {
            _loadMoreCommand = loadMoreCommand;
        }

        protected override int ImageViewId => Resource.Id.IvwImage;

        public override RecyclerView.ViewHolder OnCreateViewHolder(
            ViewGroup parent,
            int viewType)
        {
            MvxAndroidBindingContext bindingContext =
                new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            return new MvxRecyclerViewHolder(bindingContext.BindingInflate(viewType, parent, false), bindingContext)
            {
                Click = ItemClick
            };
        }

        public override int GetItemViewType(int position)
        {
            LoadMorePlaceholder placeHolder = GetItem(position) as LoadMorePlaceholder;
            if (placeHolder != null)
            {
                // Requesting the placeholder's view type starts the load on the thread pool
                // without waiting for it, and the row shows LoadingRow.
                Task.Run(async () => await _loadMoreCommand.ExecuteAsync(placeHolder));


                return Resource.Layout.LoadingRow;
            }

            // Playlists get the grid cell; anything else, including null, gets SongRow.
            if (GetItem(position) is Playlist)
            {
                return Resource.Layout.PlaylistGridRow;
            }

            return Resource.Layout.SongRow;
        }
    }
}
