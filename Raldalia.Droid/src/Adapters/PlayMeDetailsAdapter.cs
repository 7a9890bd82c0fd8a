/*
 * Shows content groups as one PlayMeContentGroupRow each. The groups are cached when ItemsSource
 * is set and again on each collection change, and ItemCount and GetItem index that cache directly.
 * Each holder gets its own binding context and no click command.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Raldalia.Application.ViewModels.Details;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Adapters
{
    public class PlayMeDetailsAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Starts empty, so ItemCount is 0 until a non-null source is set.
        /// </summary>
        private List<ContentGroup> _contentGroups = new List<ContentGroup>();

        public PlayMeDetailsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }


        public override System.Collections.IEnumerable ItemsSource { get => base.ItemsSource;
            set
            {
                base.ItemsSource = value;
                if (value != null)
                {
                    // Cast throws if any item is not a ContentGroup.
                    _contentGroups = value.Cast<ContentGroup>().ToList();
                }
            }
        }

        public override int ItemCount
        {
            get => _contentGroups.Count;
        }

        public override object GetItem(int position)
        {
            // Only PlayMeDescriptionContentGroup items are bound; a row for any other group gets a
            // null data context.
            PlayMeDescriptionContentGroup playMeContent = _contentGroups[position] as PlayMeDescriptionContentGroup;
            if (playMeContent != null)
            {
                return playMeContent;
            }

            return null;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(
            ViewGroup parent,
            int viewType)
        {
            MvxAndroidBindingContext bindingContext =
                new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            View root = bindingContext.BindingInflate(
                viewType,
                parent,
                false);
            DetailsViewModelBase viewModel = this.BindingContext.DataContext as DetailsViewModelBase;

            return new MvxRecyclerViewHolder(root, bindingContext);
        }

        public override int GetItemViewType(int position)
        {
            return Resource.Layout.PlayMeContentGroupRow;
        }

        protected override void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilt before the base handler notifies, so the count is current when the
            // RecyclerView queries it again.
            _contentGroups = ItemsSource.Cast<ContentGroup>().ToList();

            base.OnItemsSourceCollectionChanged(sender, e);
        }
    }
}
