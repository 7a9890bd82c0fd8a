// Replaces the maker's missing Teltetec.DroidHelpers.Presenter.ViewModelMappingEntry.
using System;

namespace Teltetec.DroidHelpers.Presenter
{
    /// <summary>
    /// Where a view model shown as a fragment goes: the fragment type, and the view model of the activity that hosts it
    /// (null: whichever activity is in front).
    /// </summary>
    public class ViewModelMappingEntry
    {
        /// <summary>Creates the entry.</summary>
        public ViewModelMappingEntry(Type parentViewModelType, Type fragmentType)
        {
            ParentViewModelType = parentViewModelType;
            FragmentType = fragmentType ?? throw new ArgumentNullException(nameof(fragmentType));
        }

        /// <summary>View model type of the host activity; null for the activity in front.</summary>
        public Type ParentViewModelType { get; }

        /// <summary>The fragment type showing the view model.</summary>
        public Type FragmentType { get; }
    }
}
