// Replacement of MvvmCross's Android layer (not served by any registry): the support-v7 RecyclerView
// binding (MvxRecyclerView, MvxRecyclerAdapter, MvxRecyclerViewHolder) and item template selectors.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.WeakSubscription;
using RV = Android.Support.V7.Widget.RecyclerView;

namespace MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates
{
    /// <summary>Chooses the item layout of each item: item to view type, view type to layout id.</summary>
    public interface IMvxTemplateSelector
    {
        /// <summary>The view type of an item.</summary>
        int GetItemViewType(object forItemObject);

        /// <summary>The layout id of a view type.</summary>
        int GetItemLayoutId(int fromViewType);
    }

    /// <summary>One layout for every item (from local:MvxItemTemplate or ItemTemplateId); the view type is the layout id.</summary>
    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        /// <summary>Creates the selector of one layout.</summary>
        public MvxDefaultTemplateSelector(int itemTemplateId)
        {
            ItemTemplateId = itemTemplateId;
        }

        /// <summary>The item layout.</summary>
        public int ItemTemplateId { get; }

        /// <inheritdoc/>
        public int GetItemViewType(object forItemObject) => ItemTemplateId;

        /// <inheritdoc/>
        public int GetItemLayoutId(int fromViewType) => fromViewType;
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    /// <summary>What MvxRecyclerView hands on to its adapter.</summary>
    public interface IMvxRecyclerAdapter
    {
        /// <summary>The items.</summary>
        IEnumerable ItemsSource { get; set; }

        /// <summary>Chooses item layouts.</summary>
        IMvxTemplateSelector ItemTemplateSelector { get; set; }

        /// <summary>Run with the item when an item is tapped.</summary>
        ICommand ItemClick { get; set; }

        /// <summary>The item at a position.</summary>
        object GetItem(int viewPosition);
    }

    /// <summary>
    /// A RecyclerView bound from layouts: ItemsSource, ItemClick and the item template (local:MvxItemTemplate)
    /// live on the view and are handed to its adapter, also to an adapter the code sets later (Adapter or
    /// SetAdapter) where that adapter has none of its own. Without a layout manager it gets a vertical one.
    /// </summary>
    public class MvxRecyclerView : RV
    {
        private IEnumerable _itemsSource;
        private ICommand _itemClick;
        private IMvxTemplateSelector _itemTemplateSelector;

        /// <summary>Inflated from a layout: the adapter uses the binding context being inflated.</summary>
        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        /// <summary>Inflated with a default style.</summary>
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : this(context, attrs, defStyle, new MvxRecyclerAdapter(MvxAndroidBindingContext.Current ?? new MvxAndroidBindingContext(context, context as IMvxLayoutInflaterHolder)))
        {
        }

        /// <summary>Inflated with a given adapter.</summary>
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, MvxRecyclerAdapter adapter) : base(context, attrs, defStyle)
        {
            var template = attrs?.GetAttributeValue(null, "MvxItemTemplate");
            if (template != null)
            {
                _itemTemplateSelector = new MvxDefaultTemplateSelector(Android.Views.LayoutInflater.ResourceIdOf(template));
            }

            SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(context));
            Adapter = adapter;
        }

        /// <summary>The adapter (when it is an Mvx one); setting it hands over items, click command and template.</summary>
        public IMvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMvxRecyclerAdapter;
            set => SetAdapter(value as RV.Adapter);
        }

        /// <summary>The items; given to the adapter.</summary>
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource ?? _itemsSource;
            set
            {
                _itemsSource = value;
                if (Adapter != null)
                {
                    Adapter.ItemsSource = value;
                }
            }
        }

        /// <summary>The item layout (a default template selector of that layout).</summary>
        public int ItemTemplateId
        {
            get => (_itemTemplateSelector as MvxDefaultTemplateSelector)?.ItemTemplateId ?? 0;
            set => ItemTemplateSelector = new MvxDefaultTemplateSelector(value);
        }

        /// <summary>Chooses item layouts; given to the adapter.</summary>
        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                _itemTemplateSelector = value;
                if (Adapter != null)
                {
                    Adapter.ItemTemplateSelector = value;
                }
            }
        }

        /// <summary>Run with the item when an item is tapped; given to the adapter.</summary>
        public ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                _itemClick = value;
                if (Adapter != null)
                {
                    Adapter.ItemClick = value;
                }
            }
        }

        /// <summary>Sets the adapter; an Mvx adapter gets the view's items, click command and template where it has none.</summary>
        public override void SetAdapter(RV.Adapter adapter)
        {
            if (adapter is IMvxRecyclerAdapter mvx)
            {
                if (mvx.ItemTemplateSelector == null && _itemTemplateSelector != null)
                {
                    mvx.ItemTemplateSelector = _itemTemplateSelector;
                }

                if (mvx.ItemClick == null && _itemClick != null)
                {
                    mvx.ItemClick = _itemClick;
                }

                if (mvx.ItemsSource == null && _itemsSource != null)
                {
                    mvx.ItemsSource = _itemsSource;
                }
            }

            base.SetAdapter(adapter);
        }
    }

    /// <summary>
    /// Adapter over an item source: each item gets a view inflated and bound (through its own binding
    /// context) from the template selector's layout, with the item as data context; taps run ItemClick
    /// with the item. Collection changes of the source are passed on to the list.
    /// </summary>
    public class MvxRecyclerAdapter : RV.Adapter, IMvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;
        private IDisposable _subscription;
        private IMvxTemplateSelector _itemTemplateSelector;
        private ICommand _itemClick;
        private bool _rebindPending;

        /// <summary>Creates the adapter; item contexts take their inflater from this context's holder.</summary>
        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        /// <summary>The binding context of the list's owner.</summary>
        protected IMvxAndroidBindingContext BindingContext { get; }

        /// <summary>The items; a source raising collection changes is followed.</summary>
        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                {
                    return;
                }

                _subscription?.Dispose();
                _subscription = null;
                _itemsSource = value;
                if (value is INotifyCollectionChanged observable)
                {
                    _subscription = observable.WeakSubscribe((sender, args) => MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(
                        () => OnItemsSourceCollectionChanged(sender, args)));
                }

                RequestRebind();
            }
        }

        /// <summary>Chooses item layouts; changing it rebinds the list.</summary>
        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                if (!ReferenceEquals(_itemTemplateSelector, value))
                {
                    _itemTemplateSelector = value;
                    RequestRebind();
                }
            }
        }

        /// <summary>Run with the item when an item is tapped; changing it rebinds the list.</summary>
        public ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                if (!ReferenceEquals(_itemClick, value))
                {
                    _itemClick = value;
                    RequestRebind();
                }
            }
        }

        /// <summary>Number of items.</summary>
        public override int ItemCount => ItemsSource.Count();

        /// <summary>The item at a position.</summary>
        public virtual object GetItem(int viewPosition) => ItemsSource.ElementAt(viewPosition);

        /// <summary>The template selector's view type of the item.</summary>
        public override int GetItemViewType(int position)
        {
            return ItemTemplateSelector?.GetItemViewType(GetItem(position)) ?? 0;
        }

        /// <summary>Inflates and binds the view type's layout in a new item binding context.</summary>
        public override RV.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var layoutId = ItemTemplateSelector?.GetItemLayoutId(viewType) ?? 0;
            if (layoutId == 0)
            {
                throw new InvalidOperationException($"{GetType().Name}: no item template (set local:MvxItemTemplate, ItemTemplateId or ItemTemplateSelector)");
            }

            var itemContext = new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(itemContext.BindingInflate(layoutId, parent, false), itemContext) { Click = ItemClick };
        }

        /// <summary>Gives the holder its item as data context (and ItemClick when it has no click command).</summary>
        public override void OnBindViewHolder(RV.ViewHolder holder, int position)
        {
            if (holder is MvxRecyclerViewHolder mvxHolder)
            {
                mvxHolder.Click = mvxHolder.Click ?? ItemClick;
                mvxHolder.DataContext = GetItem(position);
            }
        }

        /// <summary>Tells the holder it was recycled.</summary>
        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            (holder as MvxRecyclerViewHolder)?.OnViewRecycled();
        }

        /// <summary>Passes a change of the item source on to the list.</summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Move:
                    NotifyItemMoved(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0:
                    NotifyItemRangeChanged(e.NewStartingIndex, e.NewItems.Count);
                    break;
                default:
                    NotifyDataSetChanged();
                    break;
            }
        }

        /// <summary>
        /// Rebinds the list on the UI loop, as Android's layout pass would, so that subclasses finish their
        /// own setter work first (at once when no UI loop runs).
        /// </summary>
        private void RequestRebind()
        {
            if (Looper.MainLooper.Thread == null)
            {
                NotifyDataSetChanged();
                return;
            }

            if (!_rebindPending)
            {
                _rebindPending = true;
                Looper.MainLooper.Post(() =>
                {
                    _rebindPending = false;
                    NotifyDataSetChanged();
                });
            }
        }

        /// <summary>Called (on the UI thread) when the item source changes.</summary>
        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                NotifyDataSetChanged(e);
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "{0}: updating the list failed: {1}", GetType().Name, exception);
            }
        }
    }

    /// <summary>Holds an item view and its binding context; a tap runs <see cref="Click"/> with the item.</summary>
    public class MvxRecyclerViewHolder : RV.ViewHolder, IMvxBindingContextOwner
    {
        private ICommand _click;

        /// <summary>Creates the holder of a bound item view.</summary>
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
        }

        /// <summary>The item's binding context.</summary>
        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>The item.</summary>
        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                if (BindingContext != null)
                {
                    BindingContext.DataContext = value;
                }
            }
        }

        /// <summary>Run with the item when the item view is tapped.</summary>
        public ICommand Click
        {
            get => _click;
            set
            {
                if (_click == null && value != null)
                {
                    ItemView.Click += OnItemViewClick;
                }
                else if (_click != null && value == null)
                {
                    ItemView.Click -= OnItemViewClick;
                }

                _click = value;
            }
        }

        /// <summary>Called when the holder is recycled: drops the item.</summary>
        public virtual void OnViewRecycled()
        {
            DataContext = null;
        }

        /// <summary>Clears the item's bindings.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Click = null;
                BindingContext?.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        private void OnItemViewClick(object sender, EventArgs args)
        {
            var command = _click;
            var item = DataContext;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }
}
