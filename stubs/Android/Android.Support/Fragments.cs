// Plain stand-in for Android's support-v4/v7 app layer: fragments, fragment manager, FragmentActivity, AppCompatActivity (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.App
{
    /// <summary>A part of an activity's screen with its own lifecycle, added through the FragmentManager.</summary>
    public class Fragment : Java.Lang.Object
    {
        internal int _state;
        internal ViewGroup _inLayoutParent;

        /// <summary>Creates the fragment.</summary>
        public Fragment() { }

        /// <summary>Construction arguments.</summary>
        public Bundle Arguments { get; set; }
        /// <summary>The activity it is attached to (null when detached).</summary>
        public FragmentActivity Activity { get; internal set; }
        /// <summary>The context (the activity).</summary>
        public Context Context => Activity;
        /// <summary>The view made by OnCreateView (null when none).</summary>
        public Android.Views.View View { get; internal set; }
        /// <summary>The tag it was added with.</summary>
        public string Tag { get; internal set; }
        /// <summary>The container id it was added to.</summary>
        public int Id { get; internal set; }
        /// <summary>Its manager.</summary>
        public FragmentManager FragmentManager { get; internal set; }
        /// <summary>The resources.</summary>
        public Resources Resources => (Activity ?? Android.App.Application.Context).Resources;
        /// <summary>Whether it is added to an activity.</summary>
        public bool IsAdded => Activity != null && FragmentManager.Fragments.Contains(this);
        /// <summary>Whether it is resumed.</summary>
        public bool IsResumed => _state == 4;
        /// <summary>Whether it is added and its view is in a window and visible.</summary>
        public bool IsVisible => IsAdded && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;

        /// <summary>Called when attached.</summary>
        public virtual void OnAttach(Context context) { }
        /// <summary>Called when created.</summary>
        public virtual void OnCreate(Bundle savedInstanceState) { }
        /// <summary>Makes the fragment's view (null: none).</summary>
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        /// <summary>Called after OnCreateView returned a view.</summary>
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        /// <summary>Called after the view is made and the activity created.</summary>
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        /// <summary>Called when started.</summary>
        public virtual void OnStart() { }
        /// <summary>Called when resumed.</summary>
        public virtual void OnResume() { }
        /// <summary>Called when paused.</summary>
        public virtual void OnPause() { }
        /// <summary>Called when stopped.</summary>
        public virtual void OnStop() { }
        /// <summary>Called when its view is removed.</summary>
        public virtual void OnDestroyView() { }
        /// <summary>Called when destroyed.</summary>
        public virtual void OnDestroy() { }
        /// <summary>Called when detached.</summary>
        public virtual void OnDetach() { }
    }

    /// <summary>Adds, replaces and removes fragments in container views of one activity, with a back stack.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity activity) { _activity = activity; }

        /// <summary>The added fragments.</summary>
        public IList<Fragment> Fragments => _added.ToList();
        /// <summary>Number of transactions on the back stack.</summary>
        public int BackStackEntryCount => _backStack.Count;
        /// <summary>An added fragment by tag.</summary>
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);
        /// <summary>An added fragment by container or fragment id.</summary>
        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.Id == id);
        /// <summary>Starts a transaction.</summary>
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>Runs committed transactions now; returns whether there were any.</summary>
        public bool ExecutePendingTransactions()
        {
            bool any = false;
            while (_pending.Count > 0)
            {
                var next = _pending[0];
                _pending.RemoveAt(0);
                Execute(next);
                any = true;
            }
            return any;
        }

        /// <summary>Pops the back stack on the UI loop.</summary>
        public void PopBackStack() => Looper.MainLooper.Post(() => PopBackStackImmediate());

        /// <summary>Undoes the last back-stack transaction now; false when the stack is empty.</summary>
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0)
            {
                return false;
            }
            var last = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            foreach (var op in Enumerable.Reverse(last.Ops))
            {
                if (op.Kind != FragmentTransaction.OpKind.Remove)
                {
                    Detach(op.Fragment, false);
                }
                foreach (var back in op.Kind == FragmentTransaction.OpKind.Remove ? new List<Fragment> { op.Fragment } : op.Removed)
                {
                    Attach(back, back.Id, back.Tag);
                }
            }
            return true;
        }

        internal void Enqueue(FragmentTransaction transaction, bool now)
        {
            _pending.Add(transaction);
            if (now)
            {
                ExecutePendingTransactions();
            }
            else
            {
                Looper.MainLooper.Post(() => ExecutePendingTransactions());
            }
        }

        private void Execute(FragmentTransaction t)
        {
            foreach (var op in t.Ops)
            {
                if (op.Kind == FragmentTransaction.OpKind.Remove)
                {
                    Detach(op.Fragment, t.OnBackStack);
                    continue;
                }
                if (op.Kind == FragmentTransaction.OpKind.Replace)
                {
                    foreach (var old in _added.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList())
                    {
                        op.Removed.Add(old);
                        Detach(old, t.OnBackStack);
                    }
                }
                Attach(op.Fragment, op.ContainerId, op.Tag);
            }
            if (t.OnBackStack)
            {
                _backStack.Add(t);
            }
        }

        private void Attach(Fragment fragment, int containerId, string tag)
        {
            if (_added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            }
            fragment.Id = containerId;
            fragment.Tag = tag;
            _added.Add(fragment);
            Move(fragment, TargetState());
        }

        private void Detach(Fragment fragment, bool keep)
        {
            _added.Remove(fragment);
            Move(fragment, keep ? Math.Min(fragment._state, 1) : 0);
        }

        internal void MoveAll() => _added.ToList().ForEach(f => Move(f, TargetState()));

        private int TargetState()
        {
            switch (_activity.State)
            {
                case ActivityState.Created: case ActivityState.Stopped: return 2;
                case ActivityState.Started: case ActivityState.Paused: return 3;
                case ActivityState.Resumed: return 4;
                default: return _activity.State == ActivityState.Initialized ? 1 : 0;
            }
        }

        /// <summary>Moves a fragment up or down its lifecycle (0 detached, 1 created, 2 view made, 3 started, 4 resumed).</summary>
        private void Move(Fragment f, int target)
        {
            while (f._state < target)
            {
                switch (f._state++)
                {
                    case 0:
                        f.Activity = _activity;
                        f.FragmentManager = this;
                        f.OnAttach(_activity);
                        f.OnCreate(null);
                        break;
                    case 1:
                        var container = f._inLayoutParent ?? (f.Id == 0 ? null : _activity.FindViewById<ViewGroup>(f.Id)
                            ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{f.Id:x} for fragment {f.GetType().Name}"));
                        f.View = f.OnCreateView(_activity.LayoutInflater, container, null);
                        if (f.View != null)
                        {
                            if (f._inLayoutParent == null)
                            {
                                container?.AddView(f.View);
                            }
                            f.OnViewCreated(f.View, null);
                        }
                        f.OnActivityCreated(null);
                        break;
                    case 2: f.OnStart(); break;
                    case 3: f.OnResume(); break;
                }
            }
            while (f._state > target)
            {
                switch (--f._state)
                {
                    case 3: f.OnPause(); break;
                    case 2: f.OnStop(); break;
                    case 1:
                        if (f.View?.Parent is ViewGroup parent)
                        {
                            parent.RemoveView(f.View);
                        }
                        f.OnDestroyView();
                        f.View = null;
                        f._inLayoutParent = null;
                        break;
                    case 0:
                        f.OnDestroy();
                        f.OnDetach();
                        f.Activity = null;
                        break;
                }
            }
        }

        internal Android.Views.View InflateFragment(string className, int id, string tag, ViewGroup parent, IAttributeSet attrs)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(Fragment).IsAssignableFrom(t) && string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase))
                ?? throw new InflateException($"{attrs.PositionDescription}: no fragment class {className}");
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment._inLayoutParent = parent;
            Attach(fragment, id, tag);
            Move(fragment, Math.Max(2, TargetState()));
            if (fragment.View == null)
            {
                throw new InflateException($"{attrs.PositionDescription}: fragment {className} did not create a view");
            }
            fragment.View.Id = fragment.View.Id == 0 ? id : fragment.View.Id;
            return fragment.View;
        }
    }

    /// <summary>A set of fragment operations committed together.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        internal enum OpKind { Add, Replace, Remove }
        internal sealed class Op
        {
            public OpKind Kind; public Fragment Fragment; public int ContainerId; public string Tag;
            public List<Fragment> Removed = new List<Fragment>();
        }
        internal List<Op> Ops { get; } = new List<Op>();
        internal bool OnBackStack { get; private set; }

        /// <summary>The animations asked for (enter, exit, pop enter, pop exit); not played.</summary>
        public int[] CustomAnimations { get; private set; } = new int[4];
        /// <summary>Adds a fragment to a container.</summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        /// <summary>Adds a fragment to a container with a tag.</summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => With(OpKind.Add, fragment, containerViewId, tag);
        /// <summary>Adds a fragment without a view container.</summary>
        public FragmentTransaction Add(Fragment fragment, string tag) => With(OpKind.Add, fragment, 0, tag);
        /// <summary>Replaces the fragments of a container.</summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        /// <summary>Replaces the fragments of a container, with a tag.</summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => With(OpKind.Replace, fragment, containerViewId, tag);
        /// <summary>Removes a fragment.</summary>
        public FragmentTransaction Remove(Fragment fragment) => With(OpKind.Remove, fragment, fragment.Id, fragment.Tag);
        /// <summary>Sets enter/exit animations.</summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => SetCustomAnimations(enter, exit, 0, 0);
        /// <summary>Sets enter/exit/pop animations.</summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) { CustomAnimations = new[] { enter, exit, popEnter, popExit }; return this; }
        /// <summary>Puts the transaction on the back stack (Back undoes it).</summary>
        public FragmentTransaction AddToBackStack(string name) { OnBackStack = true; return this; }
        /// <summary>Commits (runs on the UI loop).</summary>
        public int Commit() { _manager.Enqueue(this, false); return OnBackStack ? _manager.BackStackEntryCount : -1; }
        /// <summary>Commits even after state was saved.</summary>
        public int CommitAllowingStateLoss() => Commit();
        /// <summary>Commits and runs now.</summary>
        public void CommitNow() => _manager.Enqueue(this, true);

        private FragmentTransaction With(OpKind kind, Fragment fragment, int containerId, string tag)
        {
            Ops.Add(new Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }
    }

    /// <summary>An activity hosting support fragments; Back pops the fragment back stack first.</summary>
    public class FragmentActivity : Activity
    {
        private FragmentManager _fragments;
        /// <summary>The fragment manager.</summary>
        public FragmentManager SupportFragmentManager => _fragments ?? (_fragments = new FragmentManager(this));
        /// <summary>Pops the fragment back stack, or finishes when it is empty.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }
        internal override void Move(ActivityState state)
        {
            base.Move(state);
            _fragments?.MoveAll();
        }
    }

    /// <summary>A pager adapter whose pages are fragments.</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;
        /// <summary>An adapter adding its fragments through a manager.</summary>
        protected FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }
        /// <summary>The fragment of a page.</summary>
        public abstract Fragment GetItem(int position);
        /// <summary>Adds (or finds) the page's fragment in the pager.</summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            string tag = $"android:switcher:{container.Id}:{position}";
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment == null)
            {
                fragment = GetItem(position);
                _manager.BeginTransaction().Add(container.Id, fragment, tag).CommitNow();
            }
            return fragment;
        }
    }
}

namespace Android.Support.V7.App
{
    /// <summary>An activity with a support action bar.</summary>
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        /// <summary>The action bar (set from a toolbar; null before).</summary>
        public ActionBar SupportActionBar { get; private set; }
        /// <summary>Uses a toolbar as the action bar.</summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }

    /// <summary>The action bar, backed by a toolbar.</summary>
    public class ActionBar : Java.Lang.Object
    {
        private readonly Android.Support.V7.Widget.Toolbar _toolbar;
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) { _toolbar = toolbar; }
        /// <summary>The title (the toolbar's).</summary>
        public string Title { get => _toolbar.Title; set => _toolbar.Title = value; }
        /// <summary>Whether the home icon shows.</summary>
        public bool DisplayShowHome { get; private set; }
        /// <summary>Whether home shows as "up".</summary>
        public bool DisplayHomeAsUp { get; private set; }
        /// <summary>The up icon.</summary>
        public int HomeAsUpIndicator { get; private set; }
        /// <summary>Shows the home icon.</summary>
        public void SetDisplayShowHomeEnabled(bool show) => DisplayShowHome = show;
        /// <summary>Shows home as up.</summary>
        public void SetDisplayHomeAsUpEnabled(bool show) => DisplayHomeAsUp = show;
        /// <summary>Sets the up icon.</summary>
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;
    }
}
