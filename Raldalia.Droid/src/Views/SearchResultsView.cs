/*
 * Search fragment that turns typing in the search box into throttled search commands and drives
 * paging of the result list. OnViewCreated sets up adapters, a divider and layout managers once.
 * OnResume subscribes the text stream and the touch, click, scroll, collection and editor
 * handlers, then shows the keyboard. OnPause undoes the text, touch, click, scroll and collection
 * hooks and hides the keyboard. Paging runs only while the results hold exactly one group: that
 * group's item count is fed to the scroll listener, and a more-items request loads more for that
 * group.
 */
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Teltetec.Droid.Extensions;
using Raldalia.Application.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.WeakSubscription;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using System;
using System.Collections.Specialized;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Teltetec.DroidHelpers.Listeners;
using Android.Support.V7.Widget;
using Teltetec.Core.Infrastructure.Logging;
using Java.Lang;

namespace Raldalia.Droid.Views
{
    public class SearchResultsView : RaldaliaFragment<SearchResultsViewModel>, IFragment
    {
        private IObservable<string> _searchTextObservable;
        /// <summary>
        /// Disposing this in OnPause also removes the TextChanged handler that FromEventPattern
        /// attached.
        /// </summary>
        private IDisposable _subscription;
        /// <summary>
        /// Created in OnViewCreated, so it stays null when that method returned early without a
        /// view model.
        /// </summary>
        private EndlessRecyclerScrollListener _scrollListener;
        private MvxNotifyCollectionChangedEventSubscription _collectionChanged;

        private EditText _searchBox;
        private ImageView _clearButton;
        private MvxRecyclerView _searchResults;
        private MvxRecyclerView _searchCategories;
        private MvxRecyclerView _recentSearches;

        public SearchResultsView()
            : base(Resource.Layout.search_results)
        {
        }

        public override int ContainerId
        {
            get { return Resource.Id.searchContainer; }
        }

        public override bool AddToBackStack
        {
            get { return true; }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            if (ViewModel == null)
            {
                Logger.Warning("SearchResultsView.OnViewCreated: ViewModel is null - reactivated activity?");
                return;
            }

            SearchResults.Adapter = new SearchResultRecyclerAdapter(BindingContext)
            { GroupClick = ViewModel.SeeMoreCommand };
            SearchResults.AddItemDecoration(new VerticalRecyclerDividerDecoration(Context, Resource.Color.divider_medium, 0, false, false));
            
            var layoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false);
            // The same layout manager instance is given to the scroll listener and to the recycler
            // view, so both refer to the one that lays out the list.
            _scrollListener = new EndlessRecyclerScrollListener(layoutManager);
            SearchResults.AddOnScrollListener(_scrollListener);

            SearchResults.SetLayoutManager(layoutManager);

            RecentSearches.Adapter = new RecentSearchesRecyclerAdapter(BindingContext);
            RecentSearches.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Vertical, false));

            SearchCategories.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false));
        }

        public override void OnResume()
        {
            base.OnResume();

            if (ViewModel == null) 
            {
                return;
            }

            // Throttle passes a text change on only after 250 ms with no further change, so typing
            // "abc" in quick succession yields one command with "abc". Select then takes the
            // current text from the event args.
            _searchTextObservable = Observable
                .Select(Observable.Throttle(Observable.FromEventPattern<EventHandler<Android.Text.TextChangedEventArgs>, Android.Text.TextChangedEventArgs>(
                    x => { SearchBox.TextChanged += x; },
                    x => { SearchBox.TextChanged -= x; }),
                    TimeSpan.FromMilliseconds(250)),
                    args => args.EventArgs.Text.ToString());

            // Throttle without a scheduler argument emits on Rx's default scheduler, so this
            // callback is not guaranteed to run on the UI thread.
            _subscription = _searchTextObservable.Subscribe(text =>
                    {
                        ViewModel.SearchTextUpdatedCommand.Execute(text);
                    });

            SearchBox.RequestFocus();
            SearchBox.ShowKeyboard();

            SearchResults.InterceptTouchEvent += OnRecyclerInterceptTouchEvent;
            RecentSearches.InterceptTouchEvent += OnRecyclerInterceptTouchEvent;

            // Weak subscription to the grouped results; the returned token is kept so OnPause can
            // dispose it.
            _collectionChanged = ViewModel
                    .Content
                    .GroupedResults
                    .WeakSubscribe(OnGroupedResultsChanged);
            _scrollListener.MoreItemsRequested += OnScrollListenerMoreItemsRequested;
            ClearButton.Click += ClearButtonClick;
            SearchBox.EditorAction += OnSearchBoxEditorAction;

            // post works around bug where RecyclerView hasn't finished laying out it's children
            View.PostDelayed(() => { SearchCategories.SmoothScrollToPosition(ViewModel.Content.SelectedFilterIndex); }, 150);
        }

        public override void OnPause()
        {
            base.OnPause();

            // This guard is needed because OnPause also runs when setup was skipped for a null
            // view model.
            if (_scrollListener != null)
            {
                _scrollListener.MoreItemsRequested -= OnScrollListenerMoreItemsRequested;
            }
            SearchResults.InterceptTouchEvent -= OnRecyclerInterceptTouchEvent;
            RecentSearches.InterceptTouchEvent -= OnRecyclerInterceptTouchEvent;
            ClearButton.Click -= ClearButtonClick;
            _collectionChanged?.Dispose();
            _subscription?.Dispose();
            View.HideKeyboard();
        }

        private void OnGroupedResultsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is cast to the concrete group collection type, so any other sender type
            // would throw here.
            var results = (MvvmCross.Core.ViewModels.MvxObservableCollection<Teltetec.Core.Domain.SearchBrowse.Model.SearchResultGroup>)sender;
            // With one group of, say, 40 items, the listener's TotalItemCount becomes 40. With
            // zero or several groups it is left unchanged.
            if (results.Count == 1) 
            {
                _scrollListener.TotalItemCount = results[0].Items.Count;
            }
        }

        private void ClearButtonClick(object sender, EventArgs e)
        {
            // Setting Text raises TextChanged, so while resumed the clear also flows through the
            // throttled stream as an empty string after 250 ms.
            SearchBox.Text = string.Empty;
        }

        private void OnRecyclerInterceptTouchEvent(object sender, RecyclerView.InterceptTouchEventEventArgs e)
        {
            ClearFocus();
            View.HideKeyboard();
            // Handled stays false so the recycler view does not intercept the touch and its
            // children still receive it.
            e.Handled = false;
        }

        private void OnScrollListenerMoreItemsRequested(object sender, EventArgs e)
        {
            // More items are loaded only when the results hold exactly one group, and that group
            // is passed to LoadMoreCommand.
            if (ViewModel.Content.GroupedResults.Count == 1)
            {
                ViewModel.LoadMoreCommand.Execute(ViewModel.Content.GroupedResults[0]);
            }
        }

        private void OnSearchBoxEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Matches the keyboard's search key, or a hardware Enter that reports ImeNull. Any
            // other action leaves focus and the keyboard as they are.
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Search || (e.ActionId == Android.Views.InputMethods.ImeAction.ImeNull && e.Event.KeyCode == Keycode.Enter))
            {
                ClearFocus();
                View.HideKeyboard();
            }
        }

        /// <summary>
        /// Looked up through the fragment's root View on first access and then cached, so it needs
        /// the view to exist. The other view properties below follow the same pattern.
        /// </summary>
        private EditText SearchBox
        {
            get { return _searchBox ?? (_searchBox = View.FindViewById<EditText>(Resource.Id.search_string)); }
        }

        private ImageView ClearButton
        {
            get { return _clearButton ?? (_clearButton = View.FindViewById<ImageView>(Resource.Id.search_clear_button)); }
        }

        private MvxRecyclerView SearchResults
        {
            get { return _searchResults ?? (_searchResults = View.FindViewById<MvxRecyclerView>(Resource.Id.search_results)); }
        }

        private MvxRecyclerView SearchCategories
        {
            get { return _searchCategories ?? (_searchCategories = View.FindViewById<MvxRecyclerView>(Resource.Id.searchCategories)); }
        }

        private MvxRecyclerView RecentSearches
        {
            get { return _recentSearches ?? (_recentSearches = View.FindViewById<MvxRecyclerView>(Resource.Id.recent_searches)); }
        }
    }
}
