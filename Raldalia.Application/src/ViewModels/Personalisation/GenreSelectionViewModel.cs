/*
 * Shows taste-profile genre categories and keeps the user's picks in a repository keyed by profile
 * id. Each appearance fetches categories from the API, loads saved selections, copies their
 * selected flags onto categories with matching Id, marks popularity from a layout template, and
 * publishes the list on the main thread. Tapping a genre toggles its flag and saves the whole
 * selection list at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Domain.TasteProfile.Api;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.ViewModels.Personalisation
{
    public class GenreSelectionViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private readonly ISelectedGenresRepository _cache;

        /// <summary>
        /// Null when Init gets no id; passed unchanged to the repository for both load and save.
        /// </summary>
        private string _userProfileId;

        private List<ProfileCategory> _selectedGenres;

        public MvxObservableCollection<ProfileCategory> Categories { get; } = new MvxObservableCollection<ProfileCategory>();

        public GenreSelectionViewModel(IApi api, ISelectedGenresRepository cache) : base()
        {
            _api = api;
            _cache = cache;

            ViewTitle = Translation.genre_selection_viewtitle;
        }

        MvxAsyncCommand<ProfileCategory> _genreSelectedCommand;

        public MvxAsyncCommand<ProfileCategory> GenreSelectedCommand
        {
            get
            {
                return _genreSelectedCommand ?? (_genreSelectedCommand = new MvxAsyncCommand<ProfileCategory>(
                    OnGenreSelected));
            }
        }

        public void Init(string userProfileId = null)
        {
            _userProfileId = userProfileId;
        }

        public override async Task OnAppearing()
        {
            // A null response becomes an empty list, so the screen shows no categories rather than
            // failing.
            var categories = await _api.MakeRequest<GetCategoriesApiRequest, List<ProfileCategory>>();
            if (categories == null)
            {
                categories = new List<ProfileCategory>();
            }

            // Saved selections are reloaded on every appearance, replacing the list that later
            // toggles change.
            _selectedGenres = await _cache.Load(_userProfileId);
            if (_selectedGenres == null)
            {
                _selectedGenres = new List<ProfileCategory>();
            }

            foreach (var item in _selectedGenres)
            {
                // Matching uses Id, not reference; saved entries with no fetched counterpart are
                // skipped.
                var category = categories.FirstOrDefault(d => d.Id == item.Id);
                if (category != null)
                {
                    category.IsSelected = item.IsSelected;
                }
            }

            ApplyTemplate(categories);
        }

        private void ApplyTemplate(List<ProfileCategory> categories)
        {
            var profileCategoriesWithPopularity = new List<ProfileCategory>();

            var templateList = LayoutTemplate.Instance.GetTemplateForLayout();

            for (int i = 0; i < categories.Count; i++)
            {
                // The template repeats cyclically: with three entries, categories 0, 3 and 6 take
                // entry 0's IsLarge as their popularity.
                var templateIndex = i % templateList.Count;
                profileCategoriesWithPopularity.Add(categories[i]);
                categories[i].IsPopular = templateList[templateIndex].IsLarge;
            }

            // The bound collection is replaced in one step on the main thread.
            InvokeOnMainThread(() => Categories.ReplaceWith(profileCategoriesWithPopularity));
        }

        private async Task OnGenreSelected(ProfileCategory category)
        {
            category.IsSelected = !category.IsSelected;

            // Membership decides between removing and adding, and the whole list is saved after
            // each tap.
            if (_selectedGenres.Contains(category))
            {
                _selectedGenres.Remove(category);
            }
            else
            {
                _selectedGenres.Add(category);
            }

            await _cache.Save(_selectedGenres, _userProfileId);
        }
    }
}
