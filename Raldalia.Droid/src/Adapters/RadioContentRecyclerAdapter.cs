/*
 * Shows radio content rows, with the layout chosen from each RadioContent's Type, station and
 * service, and every row runs ItemClick. When a row is recycled, its image is cleared before
 * reuse.
 */
using System;
using System.Collections.Generic;
using Teltetec.DroidHelpers.Controls;
using Raldalia.Application.ViewModels.Radio;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;



namespace Raldalia.Droid.Adapters
{
    public class RadioContentRecyclerAdapter : MvxRecyclerAdapter
    {
        private List<object> _flattenedList = new List<object>();

        public RadioContentRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {

        }


        public override global::Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(
            global::Android.Views.ViewGroup parent,
            int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            return new MvxRecyclerViewHolder(bindingContext.BindingInflate(viewType, parent, false), bindingContext)
            {
                Click = ItemClick
            };
        }

        public override int GetItemViewType(int position)
        {
            // Every item must be a RadioContent; any other item makes radioContent null and the
            // Type check throws.
            RadioContent radioContent = GetItem(position) as RadioContent;

            // The checks run in order: Categories first, then items with a station (recommended,
            // non-station heading, or station), then items with only a service as headings, and
            // finally service rows.
            if (radioContent.Type == RadioContent.ContentType.Categories)
            {
                return Resource.Layout.RadioContentBlockRow;
            }

            if (radioContent.RadioStation != null)
            {
                if (radioContent.Type == RadioContent.ContentType.RecommendedRadio)
                {
                    return Resource.Layout.RadioNowPlayingRow;
                }

                if (!radioContent.RadioStation.IsStation)
                {
                    return Resource.Layout.RadioSectionHeadingRow;
                }

                return Resource.Layout.RadioStationRow;
            }

            if (radioContent.Service != null)
            {
                return Resource.Layout.RadioSectionHeadingRow;
            }

            return Resource.Layout.RadioServiceRow;
        }


        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            EnhancedImageView imageView =
                ((MvxRecyclerViewHolder)holder)?.ItemView.FindViewById<EnhancedImageView>(
                    Resource.Id.IvwImage);

            // Replacing the drawable with a transparent one keeps a reused row from showing the
            // previous item's image; holders without an IvwImage view are left alone.
            if (imageView != null)
            {
                imageView.SetImageDrawable(new global::Android.Graphics.Drawables.ColorDrawable(global::Android
                    .Graphics.Color.Transparent));
            }

            base.OnViewRecycled(holder);
        }
    }
}
