// Replaces the maker's missing Teltetec.ApplicationHelpers NavigationFlags (written from its callers in Raldalia.Application).
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace Teltetec.ApplicationHelpers.ViewModels
{
    /// <summary>
    /// How a new screen relates to the back stack. Each set flag reaches the presenter as a
    /// presentation value named after the flag with the value "true".
    /// </summary>
    [Flags]
    public enum NavigationFlags
    {
        /// <summary>Replace an existing screen of the same kind instead of stacking another.</summary>
        Replace = 1,

        /// <summary>Close the screens above an existing one of the same kind.</summary>
        ClearTop = 2,

        /// <summary>Replace the top screen with the new one.</summary>
        ReplaceTop = 4,

        /// <summary>Close every screen, so the new one is the only one.</summary>
        ClearBackStack = 8
    }

    /// <summary>Turns navigation flags into the presentation bundle the presenter reads.</summary>
    public static class NavigationFlagsExtensions
    {
        /// <summary>A bundle with "true" under the name of each set flag (empty when none is set).</summary>
        public static IMvxBundle ToPresentationBundle(this NavigationFlags flags)
        {
            var values = new Dictionary<string, string>();
            foreach (NavigationFlags flag in Enum.GetValues(typeof(NavigationFlags)))
            {
                if (flags.HasFlag(flag))
                {
                    values[flag.ToString()] = "true";
                }
            }

            return new MvxBundle(values);
        }
    }
}
