/*
 * Shows a horizontally scrolling list of devices to register in a portrait, full-screen activity.
 * When the content is set, the device list gets a horizontal LinearLayoutManager and an adapter
 * that inflates each tile with its own binding context. The adapter routes tile taps to the view
 * model's SelectedDeviceCommand and sizes each tile to a third of the screen width.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Raldalia.Application.ViewModels.Registration;
using Raldalia.Droid.Views.Base;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.IoC;

namespace Raldalia.Droid.Views.Registration
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterProductsView : RaldaliaView<RegisterProductsViewModel>
    {
        public RegisterProductsView() : base(Resource.Layout.RegisterProductsView)
        {
        }

        protected override View MiniPlayerAdjustingView => FindViewById(Resource.Id.homeContainer);

        protected override void OnContentSet()
        {
            base.OnContentSet();
            var recycler = FindViewById<MvxRecyclerView>(Resource.Id.deviceSelectionList);
            recycler.SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false));
            recycler.Adapter = new DevicesRecyclerAdapter(BindingContext, ViewModel);
        }

        protected class DevicesRecyclerAdapter : MvxRecyclerAdapter
        {
            RegisterProductsViewModel _vm;
            public DevicesRecyclerAdapter(IMvxAndroidBindingContext bindingContext, RegisterProductsViewModel viewModel) : base(bindingContext)
            {
                _vm = viewModel;
            }
        
            public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Each holder gets a fresh binding context that shares the adapter's layout
                // inflater holder.
                var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                var itemView = bindingContext.BindingInflate(Raldalia.Droid.Resource.Layout.DeviceRegisterDevicesTile, parent, false);
                var holder = new MvxRecyclerViewHolder(itemView, bindingContext);
                holder.Click = _vm.SelectedDeviceCommand;
                // The width is a third of the display width, so three tiles fill the screen; for
                // example, a 1080 px display gives 360 px tiles. The height from the inflated
                // layout is kept.
                itemView.LayoutParameters = new ViewGroup.LayoutParams(parent.Context.Resources.DisplayMetrics.WidthPixels / 3, itemView.LayoutParameters.Height);
                return holder;
            }
        }
    }
}
