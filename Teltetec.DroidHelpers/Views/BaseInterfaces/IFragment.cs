// Replaces the maker's missing Teltetec.DroidHelpers.Views.BaseInterfaces.IFragment.
namespace Teltetec.DroidHelpers.Views.BaseInterfaces
{
    /// <summary>
    /// How the presenter shows a fragment: where, with which animations, on the back stack or not, and the backdrop.
    /// </summary>
    public interface IFragment
    {
        /// <summary>Id of the container view in the host activity.</summary>
        int ContainerId { get; }

        /// <summary>Whether Back removes the fragment again (the transaction goes on the back stack).</summary>
        bool AddToBackStack { get; }

        /// <summary>Animation resource played when the fragment comes in; null for none.</summary>
        int? EntryAnimation { get; }

        /// <summary>Animation resource played when the fragment goes; null for none.</summary>
        int? ExitAnimation { get; }

        /// <summary>Whether showing it again replaces the instance already shown instead of adding another.</summary>
        bool IsSingleInstance { get; }

        /// <summary>The backdrop behind the fragment.</summary>
        LightsOutMode UseLightsOutMode { get; }
    }
}
