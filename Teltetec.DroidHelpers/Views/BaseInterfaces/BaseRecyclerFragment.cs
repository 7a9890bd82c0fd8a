// Replaces the maker's missing Teltetec.DroidHelpers.Views.BaseInterfaces.BaseRecyclerFragment.
using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Teltetec.ApplicationHelpers.ViewModels;

namespace Teltetec.DroidHelpers.Views.BaseInterfaces
{
    /// <summary>
    /// A fragment whose layout holds a list: once the view is made, <see cref="Recycler"/> is the list with the given id
    /// and <see cref="OnContentSet"/> runs to set it up.
    /// </summary>
    public abstract class BaseRecyclerFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : TeltetecViewModelBase
    {
        private readonly int _recyclerId;

        /// <summary>Creates the fragment showing <paramref name="layoutId"/> with its list <paramref name="recyclerId"/>.</summary>
        protected BaseRecyclerFragment(int layoutId, int recyclerId) : base(layoutId)
        {
            _recyclerId = recyclerId;
        }

        /// <summary>The list of the layout (null before the view is made or when the layout has none).</summary>
        protected MvxRecyclerView Recycler { get; private set; }

        /// <summary>Finds the list, then calls <see cref="OnContentSet"/>.</summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Recycler = view.FindViewById<MvxRecyclerView>(_recyclerId);
            OnContentSet(view);
        }

        /// <summary>Called once the view is made and <see cref="Recycler"/> found; set up the list here.</summary>
        protected virtual void OnContentSet(View view)
        {
        }
    }
}
