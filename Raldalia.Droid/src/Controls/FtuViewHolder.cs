/*
 * A RecyclerView holder that binds its item view through MvvmCross and records, when constructed,
 * whether the item is a user message.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Controls
{
    public class FtuViewHolder : MvxRecyclerViewHolder
    {
        public FtuViewHolder(View itemView, IMvxAndroidBindingContext bindingContext, bool isUserMsg) : base(itemView, bindingContext)
        {
            IsUserMessage = isUserMsg;
        }

        public bool IsUserMessage { get; private set; }
    }
}
