// Replaces the maker's missing Teltetec.DroidHelpers.Presenter.BasePresenter (fragment-aware view presenter).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V7.App;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Fragment = Android.Support.V4.App.Fragment;

namespace Teltetec.DroidHelpers.Presenter
{
    /// <summary>
    /// Presenter that shows the view models of <see cref="ViewModelFragmentMap"/> as fragments and all others as
    /// activities.
    /// <para>A fragment goes into its <see cref="IFragment.ContainerId"/> within its host activity: the one showing the
    /// entry's parent view model (started first, with the request's navigation flags, when none is alive; brought to the
    /// front when another is), else the activity in front. It is tagged with its lower-case class name, animated with
    /// its entry/exit animations, put on the back stack when it asks to, and replaces a shown instance when it is
    /// single-instance or the request carries the Replace flag; ClearBackStack also empties the host's fragment back
    /// stack. <see cref="OnFragmentShown"/> and <see cref="OnFragmentClosed"/> follow each fragment.</para>
    /// <para>An activity request turns the presentation values written from NavigationFlags into intent flags:
    /// ClearBackStack = new task and clear task (the new screen is the only one), ClearTop and Replace = clear top and
    /// single top (back to an existing screen of that kind, closing those above), ReplaceTop = the screen in front
    /// closes once the new one starts.</para>
    /// </summary>
    public abstract class BasePresenter : MvxAndroidViewPresenter
    {
        /// <summary>Presentation value names (NavigationFlags names) with the value "true".</summary>
        private const string ReplaceFlag = "Replace", ClearTopFlag = "ClearTop", ReplaceTopFlag = "ReplaceTop", ClearBackStackFlag = "ClearBackStack";

        private static readonly List<AppCompatActivity> _activities = new List<AppCompatActivity>();
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly List<MvxViewModelRequest> _waitingForHost = new List<MvxViewModelRequest>();
        private Dictionary<Type, ViewModelMappingEntry> _map;

        /// <summary>Creates the presenter; fragment view models are loaded through <paramref name="viewModelLoader"/>.</summary>
        protected BasePresenter(IMvxViewModelLoader viewModelLoader)
        {
            _viewModelLoader = viewModelLoader ?? throw new ArgumentNullException(nameof(viewModelLoader));
        }

        /// <summary>The view models shown as fragments, with their fragment type and host.</summary>
        protected virtual Dictionary<Type, ViewModelMappingEntry> ViewModelFragmentMap => new Dictionary<Type, ViewModelMappingEntry>();

        /// <summary>The screen in front (also while it is being created); null when none.</summary>
        protected AppCompatActivity SupportActivity
        {
            get
            {
                lock (_activities)
                {
                    return _activities.LastOrDefault(a => !a.IsFinishing && !a.IsDestroyed) ?? base.Activity as AppCompatActivity;
                }
            }
        }

        /// <summary>The activity in front (the screen being created counts).</summary>
        protected new Activity Activity => (Activity)SupportActivity ?? base.Activity;

        private Dictionary<Type, ViewModelMappingEntry> Map => _map ?? (_map = ViewModelFragmentMap ?? new Dictionary<Type, ViewModelMappingEntry>());

        /// <summary>Shows the request as a fragment when its view model is mapped, else as an activity.</summary>
        public override void Show(MvxViewModelRequest request)
        {
            if (request?.ViewModelType != null && Map.TryGetValue(request.ViewModelType, out var entry))
            {
                if (!HandleFragmentRequest(request))
                {
                    ShowFragment(request, entry);
                }

                return;
            }

            var previous = Activity;
            Show(CreateIntentForRequest(request));
            if (HasFlag(request, ReplaceTopFlag) && previous != null && !previous.IsFinishing)
            {
                previous.Finish();
            }
        }

        /// <summary>Closes the fragment showing the view model, else the activity showing it.</summary>
        public override void Close(IMvxViewModel viewModel)
        {
            foreach (var activity in LiveActivities())
            {
                var manager = activity.SupportFragmentManager;
                var fragment = manager.Fragments.LastOrDefault(f => f is IMvxAndroidView view && ReferenceEquals(view.ViewModel, viewModel))
                    ?? manager.Fragments.LastOrDefault(f => f is IMvxAndroidView view && view.ViewModel?.GetType() == viewModel?.GetType() && viewModel != null);
                if (fragment == null)
                {
                    continue;
                }

                if ((fragment as IFragment)?.AddToBackStack == true && manager.BackStackEntryCount > 0 && manager.Fragments.LastOrDefault() == fragment)
                {
                    manager.PopBackStackImmediate();
                }
                else
                {
                    manager.BeginTransaction().Remove(fragment).CommitAllowingStateLoss();
                    manager.ExecutePendingTransactions();
                }

                return;
            }

            base.Close(viewModel);
        }

        /// <summary>The intent of an activity request, with the intent flags its navigation flags ask for.</summary>
        protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = base.CreateIntentForRequest(request);
            if (HasFlag(request, ClearBackStackFlag))
            {
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            }

            if (HasFlag(request, ClearTopFlag) || HasFlag(request, ReplaceFlag))
            {
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            }

            return intent;
        }

        /// <summary>Return true to drop a fragment request (e.g. that fragment is already shown).</summary>
        protected virtual bool HandleFragmentRequest(MvxViewModelRequest request) => false;

        /// <summary>Called after a fragment was shown.</summary>
        protected virtual void OnFragmentShown(IFragment fragment)
        {
        }

        /// <summary>Called after a fragment was removed from a screen that stays (closed, popped or replaced).</summary>
        protected virtual void OnFragmentClosed(IFragment fragment)
        {
        }

        /// <summary>A screen starts being created (it counts as in front from now on).</summary>
        internal static void ActivityCreating(AppCompatActivity activity) => Front(activity);

        /// <summary>A screen came to the front.</summary>
        internal static void ActivityResumed(AppCompatActivity activity) => Front(activity);

        /// <summary>A screen's content is ready: fragment requests that waited for it as their host are shown now.</summary>
        internal static void ActivityContentSet(AppCompatActivity activity)
        {
            if (Mvx.TryResolve<IMvxViewPresenter>(out var presenter) && presenter is BasePresenter basePresenter)
            {
                basePresenter.ShowWaitingFragments(activity);
            }
        }

        /// <summary>A screen is gone.</summary>
        internal static void ActivityDestroyed(AppCompatActivity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
            }
        }

        /// <summary>A fragment's view is being removed.</summary>
        internal static void FragmentRemoved(Fragment fragment)
        {
            if (fragment is IFragment shown && fragment.Activity != null && !fragment.Activity.IsFinishing
                && Mvx.TryResolve<IMvxViewPresenter>(out var presenter) && presenter is BasePresenter basePresenter)
            {
                basePresenter.OnFragmentClosed(shown);
            }
        }

        private static void Front(AppCompatActivity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                _activities.Add(activity);
            }
        }

        private static List<AppCompatActivity> LiveActivities()
        {
            lock (_activities)
            {
                return _activities.Where(a => !a.IsFinishing && !a.IsDestroyed).Reverse().ToList();
            }
        }

        private static bool HasFlag(MvxViewModelRequest request, string flag) =>
            request?.PresentationValues != null && request.PresentationValues.TryGetValue(flag, out var value)
            && string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);

        private void ShowFragment(MvxViewModelRequest request, ViewModelMappingEntry entry)
        {
            var front = SupportActivity;
            var host = entry.ParentViewModelType == null
                ? front
                : LiveActivities().FirstOrDefault(a => (a as IMvxAndroidView)?.ViewModel?.GetType() == entry.ParentViewModelType);
            if (host == null)
            {
                if (entry.ParentViewModelType == null)
                {
                    Logger.Warning($"BasePresenter: no screen to show {entry.FragmentType.Name} in");
                    return;
                }

                // The host starts first; the fragment follows once the host's content is set.
                lock (_waitingForHost)
                {
                    _waitingForHost.Add(request);
                }

                base.Show(CreateIntentForRequest(new MvxViewModelRequest(entry.ParentViewModelType, null, new MvxBundle(request.PresentationValues))));
                return;
            }

            if (host != front)
            {
                // Back to the host, closing the screens above it.
                var intent = base.CreateIntentForRequest(new MvxViewModelRequest(entry.ParentViewModelType, null, null));
                base.Show(intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop));
            }

            AddFragment(host, request, entry);
        }

        private void ShowWaitingFragments(AppCompatActivity host)
        {
            var hostViewModelType = (host as IMvxAndroidView)?.ViewModel?.GetType();
            List<MvxViewModelRequest> ready;
            lock (_waitingForHost)
            {
                ready = _waitingForHost.Where(r => Map[r.ViewModelType].ParentViewModelType == hostViewModelType).ToList();
                ready.ForEach(r => _waitingForHost.Remove(r));
            }

            foreach (var request in ready)
            {
                var entry = Map[request.ViewModelType];
                // The host may have shown the fragment itself while being created.
                if (host.SupportFragmentManager.FindFragmentByTag(TagOf(entry)) == null)
                {
                    AddFragment(host, request, entry);
                }
            }
        }

        private void AddFragment(AppCompatActivity host, MvxViewModelRequest request, ViewModelMappingEntry entry)
        {
            var fragment = (Fragment)Activator.CreateInstance(entry.FragmentType);
            var shown = fragment as IFragment;
            if (fragment is IMvxAndroidView view)
            {
                view.ViewModel = _viewModelLoader.LoadViewModel(request, null);
            }

            int containerId = shown?.ContainerId ?? Android.Resource.Id.Content;
            if (host.FindViewById(containerId) == null)
            {
                Logger.Warning($"BasePresenter: {host.GetType().Name} has no container 0x{containerId:x} for {entry.FragmentType.Name}");
                return;
            }

            var manager = host.SupportFragmentManager;
            manager.ExecutePendingTransactions();
            if (HasFlag(request, ClearBackStackFlag))
            {
                while (manager.PopBackStackImmediate())
                {
                }
            }

            string tag = TagOf(entry);
            var existing = manager.FindFragmentByTag(tag);
            var transaction = manager.BeginTransaction();
            if (existing != null && ((shown?.IsSingleInstance ?? false) || HasFlag(request, ReplaceFlag)))
            {
                transaction.Remove(existing);
            }

            if (shown?.EntryAnimation != null || shown?.ExitAnimation != null)
            {
                int enter = shown.EntryAnimation ?? 0, exit = shown.ExitAnimation ?? 0;
                transaction.SetCustomAnimations(enter, exit, enter, exit);
            }

            transaction.Replace(containerId, fragment, tag);
            if (shown?.AddToBackStack == true)
            {
                transaction.AddToBackStack(tag);
            }

            transaction.CommitAllowingStateLoss();
            manager.ExecutePendingTransactions();
            if (shown != null)
            {
                OnFragmentShown(shown);
            }
        }

        private static string TagOf(ViewModelMappingEntry entry) => entry.FragmentType.Name.ToLowerInvariant();
    }
}
