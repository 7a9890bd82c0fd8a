/*
 * Shows a user's genres in a grid, picking a normal or small cell layout from a constructor flag,
 * and every cell sends its taps to the profile view model's command for changing the music
 * profile.
 */
using System.Linq;
using System.Windows.Input;
using Android.Support.V7.Widget;
using Android.Views;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Core.Domain.Personalisation.Model;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.Core;

namespace Raldalia.Droid.Adapters
{
    public class MusicProfileGenreRecyclerAdapter : MvxRecyclerAdapter
    {
        private ICommand _command;
        private bool _isSmall;

        public MusicProfileGenreRecyclerAdapter(IMvxAndroidBindingContext bindingContext, bool isSmall = false) : base(bindingContext)
        {
            // When the data context is not a UserProfileViewModel, the command stays null and
            // cells get no click command.
            var vm = ((IMvxDataConsumer)bindingContext).DataContext as UserProfileViewModel;
            if (vm != null)
            {
                _command = vm.ChangeMusicProfileCommand;
            }
            _isSmall = isSmall;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = viewBindingContext.BindingInflate(viewType, parent, false);

            return new MvxRecyclerViewHolder(view, viewBindingContext)
            {
                Click = _command
            };
        }

        public override int GetItemViewType(int position)
        {
            // The layout id doubles as the view type, so all cells share a single type per adapter
            // instance.
            if (!_isSmall)
            {
                return Resource.Layout.item_sound_profile_genre_grid;
            }
            return Resource.Layout.item_sound_profile_genre_grid_small;
        }

        public override object GetItem(int position)
        {
            return base.GetItem(position);
        }

        protected override void OnItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // ToList enumerates the whole source, and the cast throws if any item is not a
            // UserTasteGenreAffinity, before the base handler runs.
            var sources = ItemsSource.Cast<UserTasteGenreAffinity>().ToList();
            base.OnItemsSourceCollectionChanged(sender, e);
        }
   }
}
