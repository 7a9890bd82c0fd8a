/*
 * Describes one section of artist selection: profile category items, text, and a Type among
 * selected artists, recommendations, title and subtitle.
 */
using Teltetec.Core.Domain.TasteProfile.Model;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.ViewModels.Personalisation
{
    public class ArtistSelectionSection
    {
        public ArtistSelectionSectionType Type { get; set;}

        public MvxObservableCollection<ProfileCategoryItem> Items { get; set; }

        public string Text { get; set; } 
    }

    public enum ArtistSelectionSectionType
    {
        SelectedArtists,
        ArtistRecommendations,
        TitleText,
        SubtitleText
    }
}
