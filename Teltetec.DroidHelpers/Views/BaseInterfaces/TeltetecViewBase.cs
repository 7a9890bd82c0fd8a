// Replaces the maker's missing Teltetec.DroidHelpers.Views.BaseInterfaces.TeltetecViewBase (activity base of every screen).
using System.ComponentModel;
using System.Linq;
using Android.OS;
using MvvmCross.Droid.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Teltetec.DroidHelpers.Presenter;

namespace Teltetec.DroidHelpers.Views.BaseInterfaces
{
    /// <summary>
    /// Base activity of a screen showing a <typeparamref name="TViewModel"/>. OnCreate loads the view model, inflates
    /// the layout with bindings, adds missing fragment containers (<see cref="AddFragmentContainersIfMissing"/>), then
    /// calls <see cref="OnContentSet"/> and follows the view model's property changes
    /// (<see cref="OnViewModelPropertyChangeFired"/>, on the UI thread). The view model's OnAppearing runs each time the
    /// screen resumes and OnDisappearing each time it pauses; Back asks the view models first (OnBack): the fragments'
    /// from the front down to the first one on the back stack, then the activity's. When the screen closes for good its
    /// view model runs its close clean-up (OnViewClosed).
    /// </summary>
    public abstract class TeltetecViewBase<TViewModel> : MvxAppCompatActivity<TViewModel>
        where TViewModel : TeltetecViewModelBase
    {
        private readonly int _layoutId;
        private INotifyPropertyChanged _observed;

        /// <summary>Creates the screen showing the layout <paramref name="layoutId"/>.</summary>
        protected TeltetecViewBase(int layoutId)
        {
            _layoutId = layoutId;
        }

        /// <summary>Loads the view model and builds the content.</summary>
        protected override void OnCreate(Bundle bundle)
        {
            BasePresenter.ActivityCreating(this);
            base.OnCreate(bundle);
            SetContentView(_layoutId);
            AddFragmentContainersIfMissing();
            OnContentSet();
            _observed = ViewModel;
            if (_observed != null)
            {
                _observed.PropertyChanged += OnViewModelPropertyChanged;
            }

            BasePresenter.ActivityContentSet(this);
        }

        /// <summary>Called once the layout is inflated and bound.</summary>
        protected virtual void OnContentSet()
        {
        }

        /// <summary>Adds fragment containers the layout lacks; called after inflating, before <see cref="OnContentSet"/>.</summary>
        protected virtual void AddFragmentContainersIfMissing()
        {
        }

        /// <summary>Called on the UI thread after a view model property changed.</summary>
        protected virtual void OnViewModelPropertyChangeFired(string propertyName)
        {
        }

        /// <summary>Tells the view model it appears.</summary>
        protected override void OnResume()
        {
            base.OnResume();
            BasePresenter.ActivityResumed(this);
            ViewModel?.OnAppearing().AndLogExceptions();
        }

        /// <summary>Tells the view model it disappears.</summary>
        protected override void OnPause()
        {
            ViewModel?.OnDisappearing().AndLogExceptions();
            base.OnPause();
        }

        /// <summary>Back goes to the view models first (the front fragments', then the activity's); when none handles it, the screen goes back as usual.</summary>
        public override void OnBackPressed()
        {
            foreach (var fragment in SupportFragmentManager.Fragments.Reverse())
            {
                if ((fragment as IMvxAndroidView)?.ViewModel is TeltetecViewModelBase front && front.OnBack())
                {
                    return;
                }

                if ((fragment as IFragment)?.AddToBackStack == true)
                {
                    break;
                }
            }

            if (ViewModel?.OnBack() == true)
            {
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>Stops following the view model; a finishing screen's view model runs its close clean-up.</summary>
        protected override void OnDestroy()
        {
            if (_observed != null)
            {
                _observed.PropertyChanged -= OnViewModelPropertyChanged;
                _observed = null;
            }

            BasePresenter.ActivityDestroyed(this);
            if (IsFinishing)
            {
                ViewModel?.OnViewClosed();
            }

            base.OnDestroy();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (!IsDestroyed)
                {
                    OnViewModelPropertyChangeFired(e.PropertyName);
                }
            });
        }
    }
}
