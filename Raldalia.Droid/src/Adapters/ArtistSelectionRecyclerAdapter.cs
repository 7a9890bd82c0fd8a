/*
 * Presents artist selection sections as one flat scrolling list in which the recommendations
 * section is followed inline by its own items. Assigning a non-null ItemsSource, or any collection
 * change, rebuilds the flat list through FlattenList, and ItemCount, GetItem and GetItemViewType
 * all read that list. The selected artists section becomes a nested grid whose child adapter sends
 * taps to the view model's ItemSelectedCommand, while suggested entries use the adapter's
 * ItemClick.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Raldalia.Application.ViewModels.Personalisation;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.Core;

namespace Raldalia.Droid.Adapters
{
    public class ArtistSelectionRecyclerAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Sections and recommendation items in display order; it is replaced wholesale on each
        /// rebuild so positions match the current source.
        /// </summary>
        private List<object> _flattenedList = new List<object>();
        /// <summary>
        /// Section index of the recommendations section; it stays at int.MaxValue until one is
        /// found, which keeps every position off the suggested layout.
        /// </summary>
        private int _suggestionsThreshold = int.MaxValue;

        public ArtistSelectionRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override IEnumerable ItemsSource
        {
            get => base.ItemsSource;
            set
            {
                base.ItemsSource = value;

                if (value != null)
                {
                    // A new source is reported as a reset so the flat list is rebuilt before the
                    // view asks for counts; a null source skips this and leaves the previous flat
                    // list in place.
                    OnItemsSourceCollectionChanged(
                        this,
                        new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                            action: System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
                }
            }
        }

        public override int ItemCount
        {
            // Counts flattened entries, not sections, so each recommendation item takes its own
            // row.
            get => _flattenedList.Count;
        }

        public override object GetItem(int position)
        {
            return _flattenedList[position];
        }

        public override int GetItemViewType(int position)
        {
            // The stored section index is compared with a flat-list position: if the
            // recommendations section is at index 2, every position from 3 on uses the suggested
            // layout.
            if (position > _suggestionsThreshold)
            {
                return Resource.Layout.item_artist_selection_suggested;
            }

            // Remaining sections are mapped by type; subtitle sections, unmatched types and
            // non-section entries all fall back to the more button layout.
            if (GetItem(position) is ArtistSelectionSection section)
            {
                switch (section.Type)
                {
                    case ArtistSelectionSectionType.SubtitleText:
                        return Resource.Layout.item_artist_selection_more_button;
                    case ArtistSelectionSectionType.TitleText:
                        return Resource.Layout.item_artist_selection_suggestions_header;
                    case ArtistSelectionSectionType.SelectedArtists:
                        return Resource.Layout.item_artist_selection_recyclerview;
                    default:
                        return Resource.Layout.item_artist_selection_more_button;
                }
            }

            return Resource.Layout.item_artist_selection_more_button;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context so its bindings stay independent of other
            // rows.
            var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = viewBindingContext.BindingInflate(viewType, parent, false);
            // Assumes the data context is an ArtistSelectionViewModel; only the nested grid branch
            // dereferences it.
            var vm = ((IMvxDataConsumer)BindingContext).DataContext as ArtistSelectionViewModel;

            var holder = new MvxRecyclerViewHolder(view, viewBindingContext);

            // The nested grid row keeps the holder built from the first inflated view, and its
            // child adapter is attached to that same view.
            if (viewType == Resource.Layout.item_artist_selection_recyclerview)
            {
                SetupSubView(parent, view, Resource.Id.rvArtists, 
                    Resource.Layout.recycler_artist_selection_item, 
                    true, vm.ItemSelectedCommand);
            }
            else
            {
                // Other rows return a holder around a second inflation of the layout; only
                // suggested rows get ItemClick, so headers and buttons raise no item command.
                return new MvxRecyclerViewHolder(viewBindingContext.BindingInflate(viewType, parent, false), viewBindingContext)
                {
                    Click = viewType == Resource.Layout.item_artist_selection_suggested ?
                    ItemClick : null
                };
            }

            return holder;
        }

        protected override void OnItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The flat list must be rebuilt before the base handler notifies the RecyclerView,
            // which then reads ItemCount.
            FlattenList(ItemsSource);

            base.OnItemsSourceCollectionChanged(sender, e);
        }

        private void SetupSubView(ViewGroup parent, View view, int subview, int subViewLayout, bool isHorizontal,
            System.Windows.Input.ICommand clickCommand)
        {
            // Layouts without this view are left as inflated.
            var recyclerView = view.FindViewById<RecyclerView>(subview);

            if (recyclerView != null)
            {
                // The column count comes from a resource, and 3 is used when that value is zero or
                // negative.
                var width = parent.Context.Resources.GetInteger(Resource.Integer.recycler_columns);
                var layoutManager = new GridLayoutManager(parent.Context, width > 0 ? width : 3);
                recyclerView.SetLayoutManager(layoutManager);


                recyclerView.HasFixedSize = true;
                // The child adapter shares the parent's binding context, so it resolves bindings
                // against the same data context.
                recyclerView.SetAdapter(new ChildRecyclerAdapter(BindingContext, subViewLayout, clickCommand));
            }
        }

        /// <summary>
        /// Casts every entry to ArtistSelectionSection, so any other item type throws; sections are
        /// added in order, and only the recommendations section adds its items right after itself.
        /// </summary>
        private void FlattenList(IEnumerable source)
        {
            _flattenedList = new List<object>();

            var checkedSource = source.Cast<ArtistSelectionSection>().ToArray();
            for (int i = 0; i < checkedSource.Length; i++)
            {
                ArtistSelectionSection section = checkedSource[i];
                _flattenedList.Add(section);
                if (section.Type == ArtistSelectionSectionType.ArtistRecommendations)
                {
                    // If more than one recommendations section exists, the index of the last one
                    // wins.
                    _suggestionsThreshold = i;
                    foreach (var item in section.Items)
                    {
                        _flattenedList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Nested adapter that shows every item with one fixed layout and wires each bound holder
        /// to the given command.
        /// </summary>
        private class ChildRecyclerAdapter : MvxRecyclerAdapter
        {
            private int _itemViewType;
            private System.Windows.Input.ICommand _clickCommand;

            public ChildRecyclerAdapter(IMvxAndroidBindingContext bindingContext, int itemViewType, System.Windows.Input.ICommand clickCommand) : base(bindingContext)
            {
                _clickCommand = clickCommand;
                _itemViewType = itemViewType;
            }

            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                var view = viewBindingContext.BindingInflate(viewType, parent, false);
                return new MvxRecyclerViewHolder(view, viewBindingContext);
            }

            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                (holder as MvxRecyclerViewHolder).Click = _clickCommand;
                // Click is set before the base bind on every bind, so recycled holders always
                // carry this adapter's command.
                base.OnBindViewHolder(holder, position);
            }

            public override int GetItemViewType(int position)
            {
                return _itemViewType;
            }
        }
    }
}
