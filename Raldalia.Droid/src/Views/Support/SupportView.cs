/*
 * Support activity whose recycler adapter turns the nested support data into one flat list, each
 * SupportItem followed by its questions. ItemCount, GetItem and GetItemViewType all read that flat
 * list. The view type returned is a layout id, which OnCreateViewHolder inflates directly and
 * binds to the view model's ItemSelectedCommand for clicks. The flat list is rebuilt in full on
 * every items-source change.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Raldalia.Application.ViewModels.Support;
using Raldalia.Core.Domain.Support.Model;
using Raldalia.Droid.Views.Base;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Raldalia.Droid.Views.Support
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SupportView : RaldaliaView<SupportViewModel>
    {
        private MvxRecyclerView _recycler;

        public SupportView() 
            : base(Resource.Layout.delta_support)
        {
        }
         
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.Adapter = new SupportAdapter(BindingContext);
        }

        protected MvxRecyclerView Recycler
        {
            get { return _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recyclerview)); }
        }

        private class SupportAdapter : MvxRecyclerAdapter
        {
            /// <summary>
            /// Rebuilt from scratch on each change; only this list, not ItemsSource, drives counts
            /// and positions.
            /// </summary>
            private List<object> _flattenedList = new List<object>();

            public SupportAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
            {
            }

            public override IEnumerable ItemsSource
            {
                get { return base.ItemsSource; }
                set
                {
                    base.ItemsSource = value;

                    // manually call OnItemsSourceCollectionCllected() as we need to flatten the collection first
                    if (value != null)
                    {
                        OnItemsSourceCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                }
            }

            public override int ItemCount
            {
                get { return _flattenedList.Count; }
            }

            public override object GetItem(int position)
            {
                return _flattenedList[position];
            }

            public override int GetItemViewType(int position)
            {
                // Example: item A with two questions and item B with none flatten to [A, qA1, qA2,
                // B], so ItemCount is 4 and position 2 returns qA2, which gets the question
                // layout.
                var item = GetItem(position);
                // A SupportLastResort that passes the SupportItem cast in FlattenList is also a
                // SupportItem, so it is tested first; otherwise it would get the item layout.
                if (item is SupportLastResort)
                {
                    return Resource.Layout.delta_support_bottom;
                }
                else if (item is SupportItem)
                {
                    return Resource.Layout.delta_support_item;
                }
                else
                {
                    return Resource.Layout.delta_support_question;
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
            {
                // Each view holder gets its own binding context, which shares the adapter's
                // inflater holder.
                var bindingContext = new MvxAndroidBindingContext(
                    parent.Context, BindingContext.LayoutInflaterHolder);

                // viewType is the layout resource id returned by GetItemViewType, so it is
                // inflated as is.
                var containerView = bindingContext.BindingInflate(viewType, parent, false);
                var vm = BindingContext.DataContext as SupportViewModel;

                var viewHolder = new MvxRecyclerViewHolder(containerView, bindingContext)
                {
                    Click = vm.ItemSelectedCommand
                };

                return viewHolder;
            }

            protected override void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Flattening runs before the base handler, so anything the base does reads the
                // rebuilt list.
                FlattenList(ItemsSource);
                base.OnItemsSourceCollectionChanged(sender, e);
            }

            private void FlattenList(IEnumerable source)
            {
                _flattenedList = new List<object>();
                // Every source element must be a SupportItem for this cast. Items with null or
                // empty Questions add only themselves.
                var items = source.Cast<SupportItem>().ToArray();
                foreach (var item in items)
                {
                    _flattenedList.Add(item);
                    if (item.Questions != null && item.Questions.Length > 0)
                    {
                        foreach (var question in item.Questions)
                        {
                            _flattenedList.Add(question);
                        }
                    }
                }
            }
        }
    }
}
