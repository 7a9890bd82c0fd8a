/*
 * Contract for fragments told when the mini player is shown or hidden.
 */
namespace Raldalia.Droid.Views.Base
{
    public interface IRaldaliaFragment
    {
        void OnMiniPlayerVisibilityChanged(bool isVisible);
    }
}
