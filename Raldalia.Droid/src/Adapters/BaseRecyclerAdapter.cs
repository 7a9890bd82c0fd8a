/*
 * Subclasses name the image view through ImageViewId, and OnViewRecycled looks it up in each
 * recycled row, clears it, then hands the holder to the base adapter.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.DroidHelpers.Controls;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Core.Domain.CoreTypes;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Adapters
{
    /// <summary>
    /// Clears the image named by ImageViewId when a row is recycled, so reused rows don't keep old
    /// artwork.
    /// </summary>
    public abstract class BaseRecyclerAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Rows whose layout lacks this id are left untouched.
        /// </summary>
        protected abstract int ImageViewId { get; }

        public BaseRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {

        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            // A null holder gives null here, but the holder must otherwise be an
            // MvxRecyclerViewHolder or the cast throws.
            EnhancedImageView imageView =
                ((MvxRecyclerViewHolder)holder)?.ItemView.FindViewById<EnhancedImageView>(
                    ImageViewId);

            if (imageView != null)
            {
                imageView.Clear();
            }

            // The base call comes after clearing, so the base adapter recycles a row that no
            // longer shows the old image.
            base.OnViewRecycled(holder);
        }
    }
}
