// Replaces the maker's missing Teltetec.DroidHelpers.Views.BaseInterfaces.BaseFragment.
using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Teltetec.DroidHelpers.Presenter;

namespace Teltetec.DroidHelpers.Views.BaseInterfaces
{
    /// <summary>
    /// Base fragment showing a <typeparamref name="TViewModel"/>: its view is the layout inflated with bindings; the
    /// <see cref="IFragment"/> properties tell the presenter how to show it (by default: in the activity's content
    /// frame, no animations, not on the back stack, no backdrop). The view model's OnAppearing runs each time the
    /// fragment resumes and OnDisappearing each time it pauses; once the fragment is gone for good (closed, popped, or
    /// with its screen) the view model runs its close clean-up (OnViewClosed).
    /// </summary>
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel>, IFragment
        where TViewModel : TeltetecViewModelBase
    {
        private readonly int _layoutId;

        /// <summary>Creates the fragment showing the layout <paramref name="layoutId"/>.</summary>
        protected BaseFragment(int layoutId)
        {
            _layoutId = layoutId;
        }

        /// <inheritdoc/>
        public virtual int ContainerId => Android.Resource.Id.Content;

        /// <inheritdoc/>
        public virtual bool AddToBackStack => false;

        /// <inheritdoc/>
        public virtual int? EntryAnimation => null;

        /// <inheritdoc/>
        public virtual int? ExitAnimation => null;

        /// <inheritdoc/>
        public virtual bool IsSingleInstance => false;

        /// <inheritdoc/>
        public virtual LightsOutMode UseLightsOutMode => LightsOutMode.LightsOnMode;

        /// <summary>Inflates the layout with bindings to the view model.</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return BindingContext.BindingInflate(_layoutId, container, false);
        }

        /// <summary>Tells the view model it appears.</summary>
        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.OnAppearing().AndLogExceptions();
        }

        /// <summary>Tells the view model it disappears.</summary>
        public override void OnPause()
        {
            ViewModel?.OnDisappearing().AndLogExceptions();
            base.OnPause();
        }

        /// <summary>Reports the fragment's removal to the presenter (so its backdrop goes).</summary>
        public override void OnDestroyView()
        {
            BasePresenter.FragmentRemoved(this);
            base.OnDestroyView();
        }

        /// <summary>The fragment is gone for good: its view model runs its close clean-up.</summary>
        public override void OnDestroy()
        {
            ViewModel?.OnViewClosed();
            base.OnDestroy();
        }
    }
}
