// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.IContentSearch and ContentSearch (written from
// the search, choose-service, see-all and favourites screens in Raldalia.Application/Raldalia.Droid).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Strings;

namespace Teltetec.Core.Domain.SearchBrowse
{
    /// <summary>
    /// Search across the user's music services, shared by every screen that searches or filters by
    /// service: the chosen service and category, and the grouped results of the last search.
    /// </summary>
    public interface IContentSearch
    {
        /// <summary>The services to choose from: "all" first, then each service the user can use.</summary>
        IEnumerable<ServiceFilter> Services { get; }

        /// <summary>The chosen service.</summary>
        ServiceFilter SelectedServiceFilter { get; }

        /// <summary>Chooses a service and searches again.</summary>
        void ServiceSelected(ServiceFilter filter);

        /// <summary>The categories (kinds of content) to choose from.</summary>
        IEnumerable<CategoryFilter> Filters { get; }

        /// <summary>Chooses a category and searches again.</summary>
        void CategorySelected(CategoryFilter filter);

        /// <summary>Position of the chosen category in <see cref="Filters"/>.</summary>
        int SelectedFilterIndex { get; }

        /// <summary>Rebuilds the categories: every kind, or radio only when dynamic content is not offered.</summary>
        void UpdateSearchFilters(bool includeDynamicContent);

        /// <summary>The results of the last search, one group per kind of content.</summary>
        MvxObservableCollection<SearchResultGroup> GroupedResults { get; }

        /// <summary>True while a search runs.</summary>
        bool IsBusy { get; }

        /// <summary>The text last searched for.</summary>
        string SearchText { get; }

        /// <summary>Searches for <paramref name="text"/> (empty text clears the results); a newer search cancels an older one.</summary>
        Task Search(string text);

        /// <summary>Loads the next page of <paramref name="group"/>'s hits into it.</summary>
        Task LoadMore(SearchResultGroup group);

        /// <summary>Narrows the search to the category of <paramref name="group"/>, so all its hits can be paged through.</summary>
        void SeeMore(SearchResultGroup group);
    }

    /// <summary>
    /// <see cref="IContentSearch"/> over the cloud's search request. One instance is shared (lazy
    /// singleton). The services follow the user's service accounts.
    /// </summary>
    public class ContentSearch : MvxNotifyPropertyChanged, IContentSearch
    {
        /// <summary>Id of the "all services" filter.</summary>
        public const string AllServicesId = "all";

        private const int ItemsPerGroup = 5;
        private const int PageSize = 20;

        private readonly IApi _api;
        private readonly IServiceAccounts _serviceAccounts;
        private List<ServiceFilter> _services;
        private List<CategoryFilter> _filters = new List<CategoryFilter>();
        private ServiceFilter _selectedService;
        private CategoryFilter _selectedCategory;
        private CancellationTokenSource _searchCancellation;
        private Task _servicesLoad;
        private string _searchText;
        private bool _isBusy;
        private bool _loadingMore;
        private bool _showing;

        /// <summary>Creates the search and starts reading the user's services.</summary>
        public ContentSearch(IApi api, IServiceAccounts serviceAccounts)
        {
            _api = api;
            _serviceAccounts = serviceAccounts;
            _selectedService = NewServiceFilter(AllServicesId, CoreTranslation.Get("general_servicefilter_all"));
            _selectedService.IsSelected = true;
            _services = new List<ServiceFilter> { _selectedService };
            UpdateSearchFilters(true);

            // A screen clearing the results (on close) ends the search, so choosing a filter later
            // does not bring back a search the user no longer sees.
            GroupedResults.CollectionChanged += (sender, e) =>
            {
                if (!_showing && GroupedResults.Count == 0) _searchText = null;
            };
            _serviceAccounts.SignedInAccountsUpdated += (sender, accounts) => UpdateServices(accounts);
            _servicesLoad = LoadServices();
        }

        /// <inheritdoc />
        public IEnumerable<ServiceFilter> Services => _services;

        /// <inheritdoc />
        public ServiceFilter SelectedServiceFilter => _selectedService;

        /// <inheritdoc />
        public IEnumerable<CategoryFilter> Filters => _filters;

        /// <inheritdoc />
        public int SelectedFilterIndex => Math.Max(0, _filters.IndexOf(_selectedCategory));

        /// <inheritdoc />
        public MvxObservableCollection<SearchResultGroup> GroupedResults { get; } = new MvxObservableCollection<SearchResultGroup>();

        /// <inheritdoc />
        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value); }
        }

        /// <inheritdoc />
        public string SearchText => _searchText;

        /// <inheritdoc />
        public void ServiceSelected(ServiceFilter filter)
        {
            var chosen = _services.FirstOrDefault(s => s.Filter.Id == filter?.Filter?.Id);
            if (chosen == null) return;
            Select(chosen);
            SearchAgain();
        }

        /// <inheritdoc />
        public void CategorySelected(CategoryFilter filter)
        {
            var chosen = _filters.FirstOrDefault(f => f.Filter.ResultType == filter?.Filter?.ResultType);
            if (chosen == null || chosen == _selectedCategory) return;
            Select(chosen);
            SearchAgain();
        }

        /// <inheritdoc />
        public void UpdateSearchFilters(bool includeDynamicContent)
        {
            var kinds = includeDynamicContent
                ? new[] { ItemResultType.All, ItemResultType.Artist, ItemResultType.Album, ItemResultType.Track, ItemResultType.Playlist, ItemResultType.Radio }
                : new[] { ItemResultType.Radio };
            _filters = kinds.Select(k => new CategoryFilter
            {
                Filter = new SearchFilter { Id = k.ToString().ToLowerInvariant(), ResultType = k },
                DisplayName = CoreTranslation.Get(CategoryKey(k))
            }).ToList();
            var previous = _selectedCategory?.Filter.ResultType;
            Select(_filters.FirstOrDefault(f => f.Filter.ResultType == previous) ?? _filters[0]);
            RaisePropertyChanged(nameof(Filters));
        }

        /// <inheritdoc />
        public async Task Search(string text)
        {
            _searchText = text?.Trim();
            _searchCancellation?.Cancel();
            var cancellation = _searchCancellation = new CancellationTokenSource();

            if (string.IsNullOrEmpty(_searchText))
            {
                ShowResults(new List<SearchResultGroup>());
                IsBusy = false;
                return;
            }

            IsBusy = true;
            try
            {
                await _servicesLoad;
                var category = _selectedCategory.Filter.ResultType;
                var searched = _searchText;
                var groups = await _api.MakeRequest<SearchApiRequest, List<SearchResultGroup>>(
                    r => SetupRequest(r, searched, category, 0), cancellation.Token);
                if (cancellation.IsCancellationRequested) return;
                ShowResults(groups?.Where(g => g.Items?.Count > 0).ToList() ?? new List<SearchResultGroup>());
            }
            catch (OperationCanceledException)
            {
                Logger.Debug($"Search for '{text}' cancelled");
            }
            finally
            {
                if (!cancellation.IsCancellationRequested) IsBusy = false;
            }
        }

        /// <inheritdoc />
        public async Task LoadMore(SearchResultGroup group)
        {
            if (group == null || !group.HasMore || _loadingMore || string.IsNullOrEmpty(_searchText)) return;

            _loadingMore = true;
            var searched = _searchText;
            var token = _searchCancellation?.Token ?? CancellationToken.None;
            try
            {
                var page = await _api.MakeRequest<SearchApiRequest, List<SearchResultGroup>>(
                    r => SetupRequest(r, searched, CategoryOf(group.ResultType), group.Items.Count), token);
                var more = page?.FirstOrDefault(g => g.ResultType == group.ResultType);
                if (more?.Items == null || searched != _searchText) return;

                var grown = new SearchResultGroup
                {
                    ResultType = group.ResultType,
                    Total = more.Total,
                    Items = group.Items.Concat(more.Items).ToList()
                };
                InvokeOnMainThread(() =>
                {
                    var index = GroupedResults.IndexOf(group);
                    if (index >= 0) GroupedResults[index] = grown;
                });
            }
            catch (OperationCanceledException)
            {
                Logger.Debug("Loading more search results cancelled");
            }
            finally
            {
                _loadingMore = false;
            }
        }

        /// <inheritdoc />
        public void SeeMore(SearchResultGroup group)
        {
            var kind = CategoryOf(group?.ResultType ?? ItemResultType.All);
            var filter = _filters.FirstOrDefault(f => f.Filter.ResultType == kind);
            if (filter != null) CategorySelected(filter);
        }

        private void SetupRequest(SearchApiRequest request, string text, ItemResultType category, int start)
        {
            request.SearchText = text;
            request.SearchType = category == ItemResultType.All ? null : new SearchResultGroup { ResultType = ResultTypeOf(category) };
            request.Service = _selectedService.Filter.Id == AllServicesId ? null : _selectedService.Filter.Id;
            request.StartIndex = start;
            request.ItemsPerPage = category == ItemResultType.All ? ItemsPerGroup : PageSize;
        }

        private void ShowResults(List<SearchResultGroup> groups)
        {
            InvokeOnMainThread(() =>
            {
                _showing = true;
                try
                {
                    GroupedResults.ReplaceWith(groups);
                }
                finally
                {
                    _showing = false;
                }
            });
        }

        private void Select(ServiceFilter chosen)
        {
            foreach (var s in _services) s.IsSelected = s == chosen;
            _selectedService = chosen;
            RaisePropertyChanged(nameof(SelectedServiceFilter));
        }

        private void Select(CategoryFilter chosen)
        {
            foreach (var f in _filters) f.IsSelected = f == chosen;
            _selectedCategory = chosen;
            RaisePropertyChanged(nameof(SelectedFilterIndex));
        }

        private async void SearchAgain()
        {
            if (string.IsNullOrEmpty(_searchText)) return;
            try
            {
                await Search(_searchText);
            }
            catch (Exception ex)
            {
                Logger.Error($"Search failed: {ex}");
            }
        }

        private async Task LoadServices()
        {
            try
            {
                UpdateServices(await _serviceAccounts.GetServices());
            }
            catch (Exception ex)
            {
                Logger.Warning($"Could not read the services to search: {ex.Message}");
            }
        }

        private void UpdateServices(List<ServiceAccount> accounts)
        {
            if (accounts == null) return;
            var services = new List<ServiceFilter> { _services[0] };
            services.AddRange(accounts
                .Where(a => (a.IsSignedIn || !a.CanSignIn) && !a.IsAccountDisabled)
                .Select(a => NewServiceFilter(a.ServiceId, a.Name)));
            _services = services;
            Select(_services.FirstOrDefault(s => s.Filter.Id == _selectedService.Filter.Id) ?? _services[0]);
            RaisePropertyChanged(nameof(Services));
        }

        private static ServiceFilter NewServiceFilter(string id, string name) =>
            new ServiceFilter { Filter = new SearchFilter { Id = id, ResultType = ItemResultType.All }, DisplayName = name };

        /// <summary>The kind of search result a category asks for.</summary>
        private static ItemResultType ResultTypeOf(ItemResultType category) =>
            category == ItemResultType.Track ? ItemResultType.Song
            : category == ItemResultType.Radio ? ItemResultType.InternetRadio
            : category;

        /// <summary>The category that holds a kind of search result.</summary>
        private static ItemResultType CategoryOf(ItemResultType resultType) =>
            resultType == ItemResultType.Song ? ItemResultType.Track
            : resultType == ItemResultType.InternetRadio ? ItemResultType.Radio
            : resultType;

        private static string CategoryKey(ItemResultType category)
        {
            switch (category)
            {
                case ItemResultType.Artist: return "search_category_artists";
                case ItemResultType.Album: return "search_category_albums";
                case ItemResultType.Track: return "search_category_songs";
                case ItemResultType.Playlist: return "search_category_playlists";
                case ItemResultType.Radio: return "search_category_radio";
                default: return "search_category_all";
            }
        }
    }
}
