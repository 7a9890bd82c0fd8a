/*
 * Lists the tracks of content groups by flattening them into one list, where each group's header
 * is followed by its RecentPlays entries. OnItemsSourceCollectionChanged rebuilds that list and
 * the track-number offset, and ItemCount, GetItem and GetItemViewType read only the flattened
 * list. Rows are headers, loading rows that start loading more items, or track rows that run the
 * view model's TrackSelectedCommand. In album mode, each track row also shows a number counted
 * from the first track.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Core.Domain.CoreTypes;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Adapters
{
    public class PlaylistTracksRecyclerAdapter : BaseRecyclerAdapter
    {
        /// <summary>
        /// Album mode picks the numbered TrackRow instead of SingleTrackRow.
        /// </summary>
        private bool _isForAlbums;
        private DetailsViewModelBase _vm;
        private int _trackIndexOffset;
        /// <summary>
        /// Filled only in OnItemsSourceCollectionChanged, so ItemCount is 0 until that runs.
        /// </summary>
        private List<object> _flattenedList = new List<object>();

        public PlaylistTracksRecyclerAdapter(
            IMvxAndroidBindingContext bindingContext,
            DetailsViewModelBase viewModel,
            bool isForAlbums = false) : base(bindingContext)
        {
            _isForAlbums = isForAlbums;
            _vm = viewModel;
        }

        public override int ItemCount
        {
            get => _flattenedList.Count;
        }

        protected override int ImageViewId => Resource.Id.IvwImage;

        public override RecyclerView.ViewHolder
            OnCreateViewHolder(
                ViewGroup parent,
                int viewType)
        {
            MvxAndroidBindingContext bindingContext =
                new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            MvxRecyclerViewHolder holder = new MvxRecyclerViewHolder(
                bindingContext.BindingInflate(viewType, parent, false),
                bindingContext);

            if (viewType == Resource.Layout.TrackRow || viewType == Resource.Layout.SingleTrackRow)
            {
                holder.Click = _vm.TrackSelectedCommand;
            }

            return holder;
        }

        public override int GetItemViewType(int position)
        {
            object item = GetItem(position);

            ContentGroup header = item as ContentGroup;
            if (header != null)
            {
                return Resource.Layout.HeaderRow;
            }

            LoadMorePlaceholder placeHolder = GetItem(position) as LoadMorePlaceholder;
            if (placeHolder != null)
            {
                // Asking for the placeholder's view type is what starts loading: the command runs
                // on the thread pool with the placeholder, without being awaited, and the row uses
                // LoadingRow.
                Task.Run(async () => await _vm.LoadMoreCommand.ExecuteAsync(placeHolder));

                return Resource.Layout.LoadingRow;
            }

            return _isForAlbums
                ? Resource.Layout.TrackRow
                : Resource.Layout.SingleTrackRow;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (_isForAlbums && holder.ItemViewType == Resource.Layout.TrackRow)
            {
                TextView trackNoTxt = holder.ItemView.FindViewById<TextView>(Resource.Id.TxtTrack);

                // The shown number is the position minus the offset. For example, a header at 0
                // and the first track at 1 give offset 0, so position 3 shows 3; later group
                // headers still count as positions.
                trackNoTxt.Text = (position - _trackIndexOffset).ToString();
            }

            base.OnBindViewHolder(holder, position);
        }

        public override object GetItem(int position)
        {
            return _flattenedList[position];
        }

        protected override void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _flattenedList = new List<object>();

            ContentGroup[] items = ItemsSource.Cast<ContentGroup>().ToArray();

            foreach (ContentGroup group in items)
            {
                _flattenedList.Add(group);
                foreach (Content item in group.RecentPlays)
                {
                    _flattenedList.Add(item);
                }
            }

            // The offset is the index of the first Track minus one. With no Track at all,
            // FindIndex returns -1 and the offset is -2.
            _trackIndexOffset = _flattenedList.FindIndex(x => x is Track) - 1;

            base.OnItemsSourceCollectionChanged(sender, e);
        }
    }
}
