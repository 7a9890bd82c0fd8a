using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Raldalia.Core.Domain.Personalisation.Model;
using MvvmCross.Binding.Droid.BindingContext;
using static Android.Support.V7.Widget.RecyclerView;

namespace Raldalia.Droid.Controls
{
    /// <summary>
    /// Offsets each item by the X/Y values of the genre at the item's position, placing items at
    /// scattered positions.
    /// </summary>
    public class GenrePositionItemDecoration : ItemDecoration
    {
        private int _itemIndex;
        private IMvxAndroidBindingContext _context;
        private List<UserTasteGenreAffinity> _genres;

        public GenrePositionItemDecoration(Func<List<UserTasteGenreAffinity>> genresFunc)
        {
            // The genre list is captured once at construction. Later changes to the source list
            // are not seen.
            _genres = genresFunc();
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
        {
            // The index wraps past the last genre. Offsets therefore follow layout position, not
            // call order, and an empty list cannot be indexed here.
            _itemIndex = parent.GetChildLayoutPosition(view);
            if (_itemIndex >= _genres.Count)
            {
                _itemIndex %= _genres.Count;
            }
            outRect.Set(_genres[_itemIndex].XOffset, _genres[_itemIndex].YOffset, 0, 0);
        }
    }
}
