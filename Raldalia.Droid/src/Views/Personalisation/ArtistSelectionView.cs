/*
 * Lets the user pick artists from a two-column grid, with a search box that swaps the grid for a
 * results list. Views are found lazily through caching properties. OnResume wires the button,
 * focus and view-model handlers plus two subscriptions: throttled search text feeds
 * SearchTextUpdatedCommand, and additions to SelectedArtists scroll the horizontal strip of chosen
 * artists. OnPause removes them again. Focus on the search box shows only the results list.
 * Selecting a result, pressing back while searching, or leaving an empty box restores the browsing
 * layout and clears the search in the view model.
 */
using System;
using System.Collections.Specialized;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using Raldalia.Application.ViewModels.Personalisation;
using Raldalia.Droid.Views.Base;
using Android.Views;
using Raldalia.Droid.Adapters;
using MvvmCross.Platform.WeakSubscription;
using System.Reactive.Linq;
using Android.Text;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views.Animations;
using MvvmCross.Droid.Support.V7.RecyclerView;
using RecyclerViewAnimators;
using Teltetec.Droid.Extensions;

namespace Raldalia.Droid.Views.Personalisation
{
    [Activity(Theme = "@style/Themes.Fullscreen")]
    public class ArtistSelectionView : RaldaliaView<ArtistSelectionViewModel>
    {
        public ArtistSelectionView() : base(Resource.Layout.layout_personalisation_artist)
        {
        }

        private IObservable<string> _searchTextObservable;

        private IDisposable _subscription;
        private IDisposable _artistsChangedSubscription;

        private View _focusGrabber;
        private EditText _searchBox;
        private TextView _helpText;
        private MvxRecyclerView _recycler;
        private MvxRecyclerView _searchRecycler;
        private MvxRecyclerView _selectedArtistsRecycler;
        private ImageView _backButton;

        /// <summary>
        /// The ?? assigns the field on first read, so FindViewById runs once per view.
        /// </summary>
        EditText SearchBox => _searchBox ?? (_searchBox = FindViewById<EditText>(Resource.Id.layout_personalisation_artist_search_box));
        TextView HelpText => _helpText ?? (_helpText = FindViewById<TextView>(Resource.Id.layout_personalisation_artist_help));
        MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.layout_personalisation_artist_recycler));
        MvxRecyclerView SearchRecycler => _searchRecycler ?? (_searchRecycler = FindViewById<MvxRecyclerView>(Resource.Id.layout_personalisation_artist_search_recycler));
        MvxRecyclerView SelectedArtistsRecycler => _selectedArtistsRecycler ?? (_selectedArtistsRecycler = FindViewById<MvxRecyclerView>(Resource.Id.layout_personalisation_artist_recycler_selected));
        View FocusGrabber => _focusGrabber ?? (_focusGrabber = FindViewById<View>(Resource.Id.layout_personalisation_artist_focus_grabber));
        ImageView BackButton => _backButton ?? (_backButton = FindViewById<ImageView>(Resource.Id.layout_personalisation_artist_back_button));

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Focus is read before base dispatch, so the check uses whatever held focus when the
            // touch arrived, even if the touch moves it.
            var searchBox = CurrentFocus as EditText;

            // Base dispatch always runs and its result is returned unchanged, so the outside-tap
            // handling never consumes the touch.
            var result = base.DispatchTouchEvent(ev);

            if (searchBox != null)
            {
                if (ev.IsClickOutside(SearchBox))
                {
                    // Moving focus to the grabber takes it from the search box, which raises
                    // FocusChange and runs OnSearchBoxFocusChanged with HasFocus false.
                    FocusGrabber.RequestFocus();
                    Window.DecorView.RootView.HideKeyboard();
                }
            }

            return result;
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();

            var layoutManager = new GridLayoutManager(BaseContext, 2);

            Recycler.SetLayoutManager(layoutManager);

            SlowAnimatingLinearLayoutManager horLayoutManager = new SlowAnimatingLinearLayoutManager(BaseContext, LinearLayoutManager.Horizontal, false);

            SelectedArtistsRecycler.SetLayoutManager(horLayoutManager);

            // BindingContext must be an IMvxAndroidBindingContext, or this cast throws
            // InvalidCastException.
            SelectedArtistsRecycler.Adapter = new SelectedArtistsRecyclerAdapter((MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext);
        }

        protected override void OnResume()
        {
            // FromEventPattern attaches to TextChanged only while subscribed and detaches on
            // dispose. Throttle passes on a value only after 250 ms without a newer one, so typing
            // "abc" quickly yields one "abc". Values are delivered on the scheduler Throttle uses,
            // not necessarily the UI thread.
            _searchTextObservable = Observable
                .FromEventPattern<EventHandler<Android.Text.TextChangedEventArgs>, TextChangedEventArgs>(
                    x => SearchBox.TextChanged += x,
                    x => SearchBox.TextChanged -= x)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .Select(args => args.EventArgs.Text.ToString());

            BackButton.Click += OnBackButtonClicked;
            SearchBox.FocusChange += OnSearchBoxFocusChanged;
            ViewModel.SearchResultSelected += OnSearchResultSelected;
            // Kept so OnPause can dispose it and stop scrolling on selection changes while paused.
            _artistsChangedSubscription = ViewModel.SelectedArtists.WeakSubscribe(OnSelectedArtistsCollectionChanged);
            _subscription = _searchTextObservable.Subscribe(text => ViewModel.SearchTextUpdatedCommand.Execute(text));

            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();

            BackButton.Click -= OnBackButtonClicked;
            SearchBox.FocusChange -= OnSearchBoxFocusChanged;
            ViewModel.SearchResultSelected -= OnSearchResultSelected;

            _subscription?.Dispose();
            _artistsChangedSubscription?.Dispose();
        }

        private void OnSelectedArtistsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // A Handler created with no looper binds to the current thread's looper. The 50 ms
                // delay lets the scroll to NewStartingIndex, the index of the added artist, run
                // after the add has been posted.
                new Android.OS.Handler().PostDelayed(() => SelectedArtistsRecycler.SmoothScrollToPosition(e.NewStartingIndex), 50);
            }
        }

        private void OnSearchBoxFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            // Focus state is mirrored into the view model.
            ViewModel.SearchFieldFocus = e.HasFocus;

            if (e.HasFocus)
            {
                Recycler.Visibility = ViewStates.Invisible;
                SelectedArtistsRecycler.Visibility = ViewStates.Invisible;
                HelpText.Visibility = ViewStates.Invisible;
                SearchRecycler.Visibility = ViewStates.Visible;
            }
            else
            {
                // Losing focus with text still typed keeps the results list showing; only an empty
                // box returns to the grid.
                if (string.IsNullOrEmpty(SearchBox.Text))
                {
                    // Reuses the result-selected path; the null arguments are not read.
                    OnSearchResultSelected(this, null);
                }
            }
        }

        private void OnSearchResultSelected(object sender, EventArgs e)
        {
            Recycler.Visibility = ViewStates.Visible;
            SelectedArtistsRecycler.Visibility = ViewStates.Visible;
            HelpText.Visibility = ViewStates.Visible;
            SearchRecycler.Visibility = ViewStates.Invisible;

            ViewModel.SearchFieldFocus = false;

            // Passing null clears the search in the view model after a result is picked.
            ViewModel.SearchTextUpdatedCommand.Execute(null);
        }

        private void OnBackButtonClicked(object sender, EventArgs e)
        {
            // A visible grid means no search is open, so back behaves normally; otherwise it only
            // leaves search mode.
            if (Recycler.Visibility == ViewStates.Visible)
            {
                OnBackPressed();
            }
            else
            {
                OnSearchResultSelected(this, null);
            }
        }

        /// <summary>
        /// A linear layout manager whose smooth scrolls run at a quarter of the default speed, used
        /// for the selected-artists strip.
        /// </summary>
        private class SlowAnimatingLinearLayoutManager : LinearLayoutManager
        {
            private class SmoothScroller : LinearSmoothScroller
            {
                public SmoothScroller(Android.Content.Context context) : base(context)
                {
                }

                public override PointF ComputeScrollVectorForPosition(int targetPosition)
                {
                    return base.ComputeScrollVectorForPosition(targetPosition);
                }

                protected override float CalculateSpeedPerPixel(DisplayMetrics displayMetrics)
                {
                    // The base value is milliseconds per pixel, so dividing by 0.25 makes each
                    // pixel take four times as long: 0.1 ms becomes 0.4 ms.
                    return base.CalculateSpeedPerPixel(displayMetrics) / _factor;
                }
            }

            public SlowAnimatingLinearLayoutManager(Android.Content.Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
            {
            }

            /// <summary>
            /// Replaces the default scroller with the slower one; the target position is set before
            /// the scroll starts.
            /// </summary>
            public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
            {
                SmoothScroller smoothScroller = new SmoothScroller(recyclerView.Context);
                smoothScroller.TargetPosition = position;
                StartSmoothScroll(smoothScroller);
            }

            private static float _factor = 0.25f;
        }

        private class SelectedArtistsRecyclerAdapter : BaseRecyclerAdapter
        {
            public SelectedArtistsRecyclerAdapter(MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext bindingContext) : base(bindingContext)
            {
            }

            /// <summary>
            /// Supplies BaseRecyclerAdapter with the id of the artist image inside each item
            /// layout.
            /// </summary>
            protected override int ImageViewId => Resource.Id.layout_personalisation_artist_item_image;
        }
    }
}
