/*
 * Lists profile settings items, picking each row's layout from its SettingType and keeping a cast
 * copy of the items for counts and type lookups. The music profile section row holds a nested
 * genre grid backed by MusicProfileGenreRecyclerAdapter. On each bind, any nested genre list gets
 * a decoration that offsets each genre using positions held by the UserProfileViewModel. Genre
 * rows take no click command, and all other rows use ItemClick.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Personalisation.Model;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.Core;

namespace Raldalia.Droid.Adapters
{
    public class UserProfileRecyclerAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Null until the first collection change; until then ItemCount is 0 and view types fall
        /// back to the generic layout.
        /// </summary>
        private List<SettingsItem> _items;
        /// <summary>
        /// The decoration most recently added, shared across every bound holder.
        /// </summary>
        private RecyclerView.ItemDecoration _genresItemDecoration;

        public UserProfileRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override int ItemCount
        {
            get
            {
                if (_items != null)
                {
                    return _items.Count;
                }
                return 0;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Positions beyond the cached list get the generic layout instead of throwing.
            if (_items == null || _items.Count <= position)
            {
                return Resource.Layout.item_sound_profile_setting;
            }
            switch (_items[position].SettingType)
            {
                case SettingsItemType.Header:
                    return Resource.Layout.item_sound_profile_header;
                case SettingsItemType.MusicProfile:
                    return Resource.Layout.item_sound_profile_section;
                case SettingsItemType.Profile:
                    return Resource.Layout.item_sound_profile_genre;
                default:
                    return Resource.Layout.item_sound_profile_setting;
                
            }
        }

        public override object GetItem(int position)
        {
            return base.GetItem(position);
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = viewBindingContext.BindingInflate(viewType, parent, false);
            var holder = new MvxRecyclerViewHolder(view, viewBindingContext);
            // Genre rows get no ItemClick.
            if (viewType != Resource.Layout.item_sound_profile_genre)
            {
                holder.Click = ItemClick;
            }

            if (viewType == Resource.Layout.item_sound_profile_section)
            {
                var rvGenres = view.FindViewById<RecyclerView>(Resource.Id.rvGenres);
                if (rvGenres != null)
                {
                    // The nested adapter receives the parent's binding context, so its tap command
                    // comes from the same view model.
                    rvGenres.SetAdapter(new MusicProfileGenreRecyclerAdapter(BindingContext));
                }
            }
            return holder;
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // Any row whose layout contains rvGenres gets the decoration, not only section rows.
            var rvGenres = holder.ItemView.FindViewById<RecyclerView>(Resource.Id.rvGenres);
            if (rvGenres != null)
            {
                // The previous decoration is removed first so repeated binds of the same row don't
                // stack offsets.
                if (_genresItemDecoration != null)
                {
                    rvGenres.RemoveItemDecoration(_genresItemDecoration);
                }
                // Each new decoration reads the view model's genre list as it is at bind time.
                _genresItemDecoration = new GenrePositionItemDecoration(((IMvxDataConsumer)BindingContext).DataContext);
                rvGenres.AddItemDecoration(_genresItemDecoration);
            }
        }

        protected override void OnItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every item must be a SettingsItem or the cast throws; the copy is refreshed before
            // the base handler notifies the view.
            _items = ItemsSource.Cast<SettingsItem>().ToList();
            base.OnItemsSourceCollectionChanged(sender, e);
        }

        /// <summary>
        /// Places genres at offsets given by the view model. Each item takes the X and Y offset of
        /// the genre at its adapter position, wrapping back to the first after the last one. Items
        /// without an adapter position keep their offsets.
        /// </summary>
        private class GenrePositionItemDecoration : RecyclerView.ItemDecoration
        {
            /// <summary>
            /// Rewritten on each call, so it carries nothing from one item to the next.
            /// </summary>
            private int _itemIndex;
            private List<UserTasteGenreAffinity> _genres;

            public GenrePositionItemDecoration(object dataContext)
            {
                // Requires a UserProfileViewModel data context; any other context makes this throw
                // on construction.
                _genres = (dataContext as UserProfileViewModel).UserTasteGenres;
            }

            public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                // An empty genre list leaves offsets untouched, which also avoids a modulo by zero
                // below.
                if (_genres.Count == 0)
                {
                    return;
                }

                _itemIndex = parent.GetChildAdapterPosition(view);
                if (_itemIndex < 0)
                {
                    return;
                }
                // With 5 genres, the item at position 7 uses index 7 % 5 = 2.
                _itemIndex %= _genres.Count;
                // Only left and top are set; right and bottom are zero.
                outRect.Set(_genres[_itemIndex].XOffset, _genres[_itemIndex].YOffset, 0, 0);
            }
        }
    }
}
