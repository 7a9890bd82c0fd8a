/*
 * Displays the first-time-use progress as a list of steps, caching the bound items as a typed list
 * so that count, item lookup and view type all read the same snapshot. Each step's view type is
 * the layout resource ID itself, so OnCreateViewHolder inflates whatever GetItemViewType returned.
 * Genre steps get a nested horizontal carousel whose items are offset by a per-genre decoration.
 * The cache is rebuilt whenever the source is replaced or raises a collection change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Droid.Controls;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.Core;

namespace Raldalia.Droid.Adapters
{
    public class FtuProgressRecyclerAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Typed copy of ItemsSource; every position-based member reads this list rather than the
        /// base source.
        /// </summary>
        List<FtuProgressStep> _progress = new List<FtuProgressStep>();

        public FtuProgressRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override System.Collections.IEnumerable ItemsSource
        {
            get => base.ItemsSource;
            set
            {
                // A null source leaves the previous cached list in place, so ItemCount keeps its
                // old value.
                base.ItemsSource = value;

                if (value != null)
                {
                    _progress = value.Cast<FtuProgressStep>().ToList();
                }
            }
        }

        public override int ItemCount => _progress.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = itemBindingContext.BindingInflate(viewType, parent, false);
            // The third argument marks user-message rows; the item animator reads it to choose the
            // side a row slides in from.
            var viewHolder = new FtuViewHolder(view, itemBindingContext, viewType == Resource.Layout.FtuProgressUserControl);

            // For genres displays the carousel
            if (viewType == Resource.Layout.FtuProgressGenreControl)
            {
                var recycler = (view as ViewGroup).FindViewById<RecyclerView>(Resource.Id.genre_recycler);

                if (recycler != null)
                {
                    recycler.AddItemDecoration(new GenrePositionItemDecoration(itemBindingContext));
                    // The carousel adapter gets the outer binding context, not the per-item one
                    // created above.
                    recycler.SetAdapter(new MusicProfileGenreRecyclerAdapter(BindingContext, true));
                }
            }

            return viewHolder;
        }

        public override object GetItem(int position)
        {
            return _progress[position];
        }

        /// <summary>
        /// Checks run in priority order, so a user step with genres still gets the user layout, and
        /// an image step needs null Genres to be chosen.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (_progress[position].IsUser)
            {
                return Resource.Layout.FtuProgressUserControl;
            }
            else if (_progress[position].Genres != null)
            {
                return Resource.Layout.FtuProgressGenreControl;
            }
            else if (_progress[position].ImageUri != null)
            {
                return Resource.Layout.FtuProgressImageControl;
            }
            else
            {
                return Resource.Layout.FtuProgressControl;
            }
        }

        protected override void OnItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The cache is refreshed before the base handler raises the adapter notifications, so
            // ItemCount already reflects the change when the RecyclerView queries it.
            _progress = ItemsSource.Cast<FtuProgressStep>().ToList();
            base.OnItemsSourceCollectionChanged(sender, e);
        }

        /// <summary>
        /// Gives each genre item the X/Y offset of the genre at its adapter position, wrapping back
        /// to the first after the last genre. Items without an adapter position keep their offsets.
        /// </summary>
        class GenrePositionItemDecoration : RecyclerView.ItemDecoration
        {
            int _itemIndex = 0;
            IMvxAndroidBindingContext _context;
            List<UserTasteGenreAffinity> _genres;

            public GenrePositionItemDecoration(IMvxAndroidBindingContext context)
            {
                _context = context;
            }

            /// <summary>
            /// Read lazily from the genre row's own binding context on first use, then cached for
            /// the life of the decoration.
            /// </summary>
            List<UserTasteGenreAffinity> Genres => _genres ?? (_genres = (_context.DataContext as FtuProgressStep).Genres);

            public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                _itemIndex = parent.GetChildAdapterPosition(view);
                if (_itemIndex < 0)
                {
                    return;
                }
                // Wraps the position into the list, e.g. 3 genres and position 4 give 4 % 3 = 1,
                // the second genre; the modulo needs a non-empty list.
                _itemIndex %= Genres.Count;

                outRect.Set(Genres[_itemIndex].XOffset, Genres[_itemIndex].YOffset, 0, 0);
            }
        }
    }
}
