/*
 * A favourites activity with a category list and an item list, both given one-pixel dividers once
 * created. While resumed, it subscribes to command messages and turns a togglelike command into a
 * run of the view model's like toggle command with the message parameter. The subscription is
 * disposed on pause, so a paused screen does not act on messages.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.Favourites;
using Raldalia.Droid.Messages;
using Raldalia.Droid.Views.Base;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;

namespace Raldalia.Droid.Views.Favourites
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FavouritesView : RaldaliaView<FavouritesViewModel>
    {
        private MvxSubscriptionToken _commandToken;
        private MvxRecyclerView _categoriesRecycler;
        private MvxRecyclerView _itemsRecycler;

        /// <summary>
        /// Both lists are found by id on first use and cached in the fields above.
        /// </summary>
        private MvxRecyclerView CategoriesRecycler => _categoriesRecycler ?? (_categoriesRecycler = FindViewById<MvxRecyclerView>(Resource.Id.categoriesRecyclerView));
        private MvxRecyclerView ItemsRecycler => _itemsRecycler ?? (_itemsRecycler = FindViewById<MvxRecyclerView>(Resource.Id.itemsRecyclerView));

        public FavouritesView()
            : base(Resource.Layout.view_favourites)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            CategoriesRecycler.AddItemDecoration(new VerticalRecyclerDividerDecoration(this, Resource.Drawable.divider_1px, 0, false, true));
            ItemsRecycler.AddItemDecoration(new VerticalRecyclerDividerDecoration(this, Resource.Drawable.divider_1px, 0, false, true));
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The token is kept in a field because the subscription lasts only while it is held
            // and until it is disposed. A new one is taken on each resume.
            _commandToken = Mvx.Resolve<IMvxMessenger>().Subscribe<CommandMessage>(OnCommandMessage);
        }

        protected override void OnPause()
        {
            base.OnPause();

            _commandToken?.Dispose();
        }

        private void OnCommandMessage(CommandMessage msg)
        {
            // Lowercasing with the invariant culture makes the match case-insensitive. Any other
            // command is ignored.
            switch (msg.Command.ToLowerInvariant())
            {
                case "togglelike":
                    ViewModel.ToggleLikeItemCommand.Execute(msg.Parameter);
                    break;
            }
        }
    }
}
