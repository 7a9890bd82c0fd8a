/*
 * Shows the artists liked in the user's taste profile as a list and opens an artist's details when
 * one is picked. The profile is fetched each time the view appears, and the list and busy flag are
 * updated on the main thread.
 */
using System;
using System.Threading.Tasks;

using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

using Artist = Teltetec.Core.Infrastructure.CoreTypes.Artist;

namespace Raldalia.Application.ViewModels.Details.SeeAll
{
    public class AllArtistsViewModel : ViewModelBase
    {
        private ITasty _taste;
        private MvxCommand<Artist> _artistSelectedCommand;

        public AllArtistsViewModel(ITasty taste)
        {
            _taste = taste;
        }

        public MvxObservableCollection<Artist> Artists { get; set; } = new MvxObservableCollection<Artist>();

        public MvxCommand<Artist> ArtistSelectedCommand
        {
            get { return _artistSelectedCommand ?? (_artistSelectedCommand = new MvxCommand<Artist>(OnArtistSelected)); }
        }

        public override bool SupportsMiniPlayer { get { return true; } }

        public void Init()
        {
            ViewTitle = Core.Domain.Strings.Translation.allartists_header;
        }
        
        /// <summary>
        /// IsBusy is set before awaiting the base class so the view shows loading for the whole
        /// fetch.
        /// </summary>
        public override async Task OnAppearing()
        {
            IsBusy = true;

            await base.OnAppearing();

            // If the profile or its liked artists are null, the list stays as it was and IsBusy
            // is cleared.
            var profile = await _taste.Get(true);

            if (profile != null && profile.LikedArtists != null)
            {
                // Replaces the whole list, so artists no longer liked disappear on the next
                // appearance.
                InvokeOnMainThread(() =>
                {
                    Artists.ReplaceWith(profile.LikedArtists);
                    IsBusy = false;
                });
            }
            else
            {
                InvokeOnMainThread(() => IsBusy = false);
            }
        }

        public override Task OnDisappearing()
        {
            return base.OnDisappearing();
        }

        private void OnArtistSelected(Artist artist)
        {
            // The artist is passed to the details view as a JSON string navigation parameter.
            ShowViewModel<ArtistDetailsViewModel>(new { artistJson = JsonConvert.SerializeObject(artist) });
        }
    }
}
