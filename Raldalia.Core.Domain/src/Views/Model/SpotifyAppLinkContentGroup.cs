/*
 * Defines a content group kind whose every instance shares one fixed hash code.
 */
using Teltetec.Core.Domain.SearchBrowse.Model;


namespace Raldalia.Core.Domain.Views.Model
{
    public class SpotifyAppLinkContentGroup: ContentGroup
    {
        public override int GetHashCode()
        {
            return "spotify".GetHashCode();
        }
    }
}
