// Replaces the maker's missing Teltetec.ApplicationHelpers.ViewModels.TeltetecViewModelBase (written from the view
// models in Raldalia.Application that derive from it and the Droid views that drive it).
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Teltetec.ApplicationHelpers.Threading;
using Teltetec.Core.Infrastructure.EventBus;
using Bus = Teltetec.Core.Infrastructure.EventBus.EventBus;

namespace Teltetec.ApplicationHelpers.ViewModels
{
    /// <summary>
    /// Base of every screen's view model: title and busy state, the view's lifecycle (appearing,
    /// disappearing, back, close) and navigation with <see cref="NavigationFlags"/>.
    /// </summary>
    public abstract class TeltetecViewModelBase : MvxViewModel
    {
        private string _viewTitle;
        private bool _isBusy;
        private IBackgroundThreading _backgroundThreading;
        private bool _closed;

        /// <summary>The screen's title.</summary>
        public string ViewTitle
        {
            get => _viewTitle;
            set => SetProperty(ref _viewTitle, value);
        }

        /// <summary>True while the screen waits for work (the views show progress).</summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>Whether showing this screen is reported as a screen view; containers turn it off.</summary>
        protected virtual bool SupportsNavigationAnalytics => true;

        /// <summary>Runs work off the UI thread: the registered <see cref="IBackgroundThreading"/>, else the thread pool.</summary>
        protected IBackgroundThreading BackgroundThreading =>
            _backgroundThreading ?? (_backgroundThreading = Mvx.TryResolve<IBackgroundThreading>(out var threading)
                ? threading
                : new Threading.BackgroundThreading());

        /// <summary>Called by the view each time it is shown (resumed); reports the screen view.</summary>
        public virtual Task OnAppearing()
        {
            if (SupportsNavigationAnalytics)
            {
                Bus.Raise(new ScreenShownEvent(GetType().Name));
            }

            return Task.CompletedTask;
        }

        /// <summary>Called by the view each time it is hidden (paused).</summary>
        public virtual Task OnDisappearing()
        {
            return Task.CompletedTask;
        }

        /// <summary>Called by the view on a back press.</summary>
        /// <returns>True when the view model handled it; false lets the view go back as usual.</returns>
        public virtual bool OnBack()
        {
            return false;
        }

        /// <summary>
        /// Called by the view once its screen has closed for good (by Close or by Back): runs the close clean-up
        /// (<see cref="OnClose"/>) once. A view model that answers Back itself (overrides OnBack) closes itself as its
        /// OnBack and OnClose say, so its OnClose is not run here.
        /// </summary>
        public void OnViewClosed()
        {
            if (!_closed && GetType().GetMethod(nameof(OnBack)).DeclaringType == typeof(TeltetecViewModelBase))
            {
                _closed = true;
                OnClose();
            }
        }

        /// <summary>Closes this screen (unless it has closed already); overrides add their clean-up and call the base to close.</summary>
        protected virtual void OnClose()
        {
            if (!_closed)
            {
                _closed = true;
                Close(this);
            }
        }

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

        /// <summary>Raised when a screen is shown; the logger writes it.</summary>
        private class ScreenShownEvent : DomainEvent
        {
            private readonly string _screen;

            public ScreenShownEvent(string screen)
            {
                _screen = screen;
            }

            public override string CreateLogMessage()
            {
                return "Screen shown: " + _screen;
            }
        }
    }
}
