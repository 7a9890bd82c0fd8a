// Replaces the maker's missing Teltetec.DroidHelpers.Views.BaseInterfaces.LightsOutMode.
using System;

namespace Teltetec.DroidHelpers.Views.BaseInterfaces
{
    /// <summary>
    /// How the screen behind a shown fragment is dimmed or blurred (the presenter's backdrop).
    /// </summary>
    [Flags]
    public enum LightsOutMode
    {
        /// <summary>The screen behind stays as it is.</summary>
        LightsOnMode = 0,

        /// <summary>The screen behind is darkened by a tint.</summary>
        DimMode = 1,

        /// <summary>The screen behind is blurred (where the phone supports blurring).</summary>
        BlurMode = 2,

        /// <summary>The backdrop stays when the fragment closes.</summary>
        Sticky = 4,

        /// <summary>A dark backdrop: dimmed and blurred.</summary>
        Dark = 8 | DimMode | BlurMode,

        /// <summary>A light backdrop: blurred without dimming.</summary>
        Light = 16 | BlurMode,

        /// <summary>Dimmed, with the system bars kept low-profile.</summary>
        LowProfileWithDim = 32 | DimMode
    }
}
