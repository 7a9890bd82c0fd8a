/*
 * Lists recent searches below a header row at position 0, which shifts every data position by one.
 * GetItem maps positions back to ItemsSource indexes, and GetItemViewType picks the header layout
 * or a row layout by result type. Only non-header rows run ItemClick.
 */
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Core.Domain.SearchBrowse.Model;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Adapters
{
    public class RecentSearchesRecyclerAdapter : MvxRecyclerAdapter
    {
        public RecentSearchesRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        /// <summary>
        /// One extra row for the header, so an empty source still shows 1 row. ItemsSource must not
        /// be null.
        /// </summary>
        public override int ItemCount => ItemsSource.Count() + 1;

        public override RecyclerView.ViewHolder
            OnCreateViewHolder(
                ViewGroup parent,
                int viewType)
        {
            MvxAndroidBindingContext bindingContext =
                new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            View view = bindingContext.BindingInflate(viewType, parent, false);

            if (viewType == Resource.Layout.RecentSearchesHeaderRow)
            {
                // The header row gets no click command.
                return new MvxRecyclerViewHolder(view, bindingContext);
            }

            return new MvxRecyclerViewHolder(bindingContext.BindingInflate(viewType, parent, false), bindingContext)
            {
                Click = ItemClick
            };
        }

        /// <summary>
        /// Shifts positions down by one to skip the header. Position 0 maps to the first search
        /// only so that header binding has a data context; on an empty source the header gets null.
        /// </summary>
        public override object GetItem(int position)
        {
            int itemIndex = position - 1;
            if (itemIndex < 0)
            {
                return ItemsSource.Count() > 0 ? ItemsSource.ElementAt(0) : null;
            }

            // For example, position 3 returns ItemsSource element 2; ElementAt walks the
            // enumerable, so the cost of each lookup grows with the position.
            return ItemsSource.ElementAt(itemIndex);
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return Resource.Layout.RecentSearchesHeaderRow;
            }

            object content = GetItem(position);

            SearchResult result = content as SearchResult;
            if (result != null)
            {
                // Song results use the track row, and Radio or RadioHome results use the radio
                // row. Other results and items that are not SearchResults use the common row.
                if (result.ResultType == ItemResultType.Song)
                {
                    return Resource.Layout.RecentSearchesTrackRow;
                }

                if (result.ResultType == ItemResultType.Radio || result.ResultType == ItemResultType.RadioHome)
                {
                    return Resource.Layout.RecentSearchesRadioRow;
                }
            }

            return Resource.Layout.RecentSearchesCommonRow;
        }
    }
}
