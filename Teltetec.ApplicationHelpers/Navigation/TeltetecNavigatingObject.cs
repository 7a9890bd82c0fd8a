// Replaces the maker's missing Teltetec.ApplicationHelpers.Navigation.TeltetecNavigatingObject (written from the
// domain event handlers and FtuExternalActions in Raldalia.Application).
using MvvmCross.Core.ViewModels;
using Teltetec.ApplicationHelpers.ViewModels;

namespace Teltetec.ApplicationHelpers.Navigation
{
    /// <summary>
    /// Base for objects without a screen of their own (event handlers, workflows) that navigate,
    /// with <see cref="NavigationFlags"/> as presentation values.
    /// </summary>
    public abstract class TeltetecNavigatingObject : MvxNavigatingObject
    {
        /// <summary>Shows a view model with no parameters, presented as the flags say.</summary>
        /// <returns>True when the request reached a view dispatcher.</returns>
        protected bool ShowViewModel<TViewModel>(NavigationFlags flags) where TViewModel : IMvxViewModel
        {
            return ShowViewModel<TViewModel>(null, flags.ToPresentationBundle());
        }

        /// <summary>Shows a view model with the given Init parameters, presented as the flags say.</summary>
        /// <returns>True when the request reached a view dispatcher.</returns>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject, NavigationFlags flags) where TViewModel : IMvxViewModel
        {
            return ShowViewModel<TViewModel>(parameterValuesObject, flags.ToPresentationBundle());
        }
    }
}
