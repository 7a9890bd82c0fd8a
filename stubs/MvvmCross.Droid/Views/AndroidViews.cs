// Replacement of MvvmCross's Android layer (not served by any registry): the view side: finding an
// activity for a view model, view model requests carried in intents, the activity presenter, the
// splash screen, and the AppCompat activity and support fragment bases with ViewModel and BindingContext.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Droid.Views
{
    /// <summary>A view (activity or fragment) showing a view model.</summary>
    public interface IMvxAndroidView
    {
        /// <summary>The view model (also the binding context's data context).</summary>
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>The Android presenter (registered by setup).</summary>
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>
    /// Knows which activity shows which view model, and carries view model requests in intents and
    /// fragment arguments. An activity shows the view model its Mvx base names as generic argument.
    /// A request goes into a bundle as JSON: the view model type's full name, parameter and presentation values.
    /// </summary>
    public class MvxAndroidViewsContainer
    {
        private const string RequestKey = "MvxViewModelRequest";
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();
        private readonly List<Assembly> _viewModelAssemblies = new List<Assembly>();

        /// <summary>
        /// The view model type a view type shows: the first generic argument implementing
        /// <see cref="IMvxViewModel"/> along its base types; null when there is none.
        /// </summary>
        public static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
            {
                if (type.IsGenericType)
                {
                    var argument = type.GetGenericArguments().FirstOrDefault(a => !a.IsGenericParameter && typeof(IMvxViewModel).IsAssignableFrom(a));
                    if (argument != null)
                    {
                        return argument;
                    }
                }
            }

            return null;
        }

        /// <summary>Maps the concrete activities of the view assemblies to their view models; remembers where view model types live.</summary>
        public void Add(IEnumerable<Assembly> viewAssemblies, IEnumerable<Assembly> viewModelAssemblies)
        {
            lock (_views)
            {
                _viewModelAssemblies.AddRange(viewModelAssemblies.Where(a => a != null && !_viewModelAssemblies.Contains(a)));
                var activities = viewAssemblies.Where(a => a != null).Distinct().SelectMany(a => a.GetTypes())
                    .Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                    .OrderBy(t => t.GetCustomAttribute<ActivityAttribute>() == null);
                foreach (var activity in activities)
                {
                    var viewModelType = ViewModelTypeOf(activity);
                    if (viewModelType == null)
                    {
                        continue;
                    }

                    if (_views.TryGetValue(viewModelType, out var existing))
                    {
                        MvxTrace.Trace(MvxTraceLevel.Warning, "{0} and {1} both show {2}; using {0}", existing.Name, activity.Name, viewModelType.Name);
                        continue;
                    }

                    _views[viewModelType] = activity;
                }
            }
        }

        /// <summary>The activity type showing a view model type; throws when there is none.</summary>
        public Type GetViewType(Type viewModelType)
        {
            lock (_views)
            {
                return viewModelType != null && _views.TryGetValue(viewModelType, out var view)
                    ? view
                    : throw new MvxException($"No activity shows {viewModelType?.FullName ?? "(null)"}");
            }
        }

        /// <summary>An intent starting the request's activity and carrying the request.</summary>
        public Intent GetIntentFor(MvxViewModelRequest request)
        {
            var intent = new Intent(Application.Context, GetViewType(request.ViewModelType));
            Write(request, intent.Extras);
            return intent;
        }

        /// <summary>Writes a request into a bundle (as JSON under "MvxViewModelRequest").</summary>
        public static void Write(MvxViewModelRequest request, Bundle bundle)
        {
            bundle.PutString(RequestKey, JsonSerializer.Serialize(new RequestData
            {
                ViewModelType = request.ViewModelType.FullName,
                ParameterValues = new Dictionary<string, string>(request.ParameterValues ?? new Dictionary<string, string>()),
                PresentationValues = new Dictionary<string, string>(request.PresentationValues ?? new Dictionary<string, string>())
            }));
        }

        /// <summary>The request a bundle carries, or null when it carries none.</summary>
        public MvxViewModelRequest Read(Bundle bundle)
        {
            var json = bundle?.GetString(RequestKey);
            if (json == null)
            {
                return null;
            }

            var data = JsonSerializer.Deserialize<RequestData>(json);
            Type type;
            lock (_views)
            {
                type = _viewModelAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => !a.IsDynamic)
                    .Select(a => a.GetType(data.ViewModelType)).FirstOrDefault(t => t != null);
            }

            return new MvxViewModelRequest
            {
                ViewModelType = type ?? throw new MvxException($"View model type {data.ViewModelType} not found"),
                ParameterValues = data.ParameterValues ?? new Dictionary<string, string>(),
                PresentationValues = data.PresentationValues ?? new Dictionary<string, string>()
            };
        }

        /// <summary>
        /// Loads the view model of a view being created: from the request in the bundle, else (none) by the
        /// view's generic view model type with no parameters, through the view model loader. Runs setup first
        /// if the process has not run it (e.g. after a restart). Null when the view names no view model.
        /// </summary>
        public static IMvxViewModel LoadViewModel(Type viewType, Bundle requestBundle, Context context)
        {
            if (!Mvx.CanResolve<MvxAndroidViewsContainer>())
            {
                MvxAndroidSetupSingleton.EnsureSingletonAvailable(context.ApplicationContext).EnsureInitialized();
            }

            var request = Mvx.Resolve<MvxAndroidViewsContainer>().Read(requestBundle);
            if (request == null)
            {
                var viewModelType = ViewModelTypeOf(viewType);
                if (viewModelType == null)
                {
                    return null;
                }

                request = new MvxViewModelRequest(viewModelType, null, null);
            }

            return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
        }

        private sealed class RequestData
        {
            public string ViewModelType { get; set; }

            public Dictionary<string, string> ParameterValues { get; set; }

            public Dictionary<string, string> PresentationValues { get; set; }
        }
    }

    /// <summary>
    /// Presenter that shows each view model request by starting the activity that shows it (from the
    /// activity in front), closes by finishing the activity showing the view model, and handles
    /// <see cref="MvxClosePresentationHint"/>. Subclasses add fragments by overriding <see cref="Show"/>,
    /// <see cref="Close"/> and <see cref="ChangePresentation"/>.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        /// <summary>The activity in front (null when none).</summary>
        protected Activity Activity => Mvx.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null;

        /// <summary>Starts the request's activity.</summary>
        public virtual void Show(MvxViewModelRequest request)
        {
            Show(CreateIntentForRequest(request));
        }

        /// <summary>Handles a close hint (others are traced as unhandled).</summary>
        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint close)
            {
                Close(close.ViewModelToClose);
                return;
            }

            MvxTrace.Trace(MvxTraceLevel.Warning, "Presentation hint {0} not handled", hint?.GetType().Name);
        }

        /// <summary>
        /// Finishes the live activity whose view model is this one, else the newest showing a view model of
        /// the same type; traces when none does.
        /// </summary>
        public virtual void Close(IMvxViewModel viewModel)
        {
            var activities = Mvx.TryResolve<MvxAndroidLifetimeMonitor>(out var monitor) ? monitor.Activities.Reverse().ToList() : new List<Activity> { Activity };
            var views = activities.Where(a => a != null && !a.IsFinishing).OfType<IMvxAndroidView>().ToList();
            var view = views.FirstOrDefault(v => ReferenceEquals(v.ViewModel, viewModel))
                       ?? views.FirstOrDefault(v => v.ViewModel != null && v.ViewModel.GetType() == viewModel?.GetType());
            if (view == null)
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "Close: no activity shows {0}", viewModel?.GetType().Name);
                return;
            }

            ((Activity)view).Finish();
        }

        /// <summary>The intent for a request (the activity showing its view model, carrying the request).</summary>
        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            return Mvx.Resolve<MvxAndroidViewsContainer>().GetIntentFor(request);
        }

        /// <summary>Starts the intent from the activity in front, or as a new task from the application when there is none.</summary>
        protected virtual void Show(Intent intent)
        {
            var activity = Activity;
            if (activity == null || activity.IsFinishing)
            {
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
                return;
            }

            activity.StartActivity(intent);
        }
    }

    /// <summary>
    /// Launcher activity that runs setup (synchronously, in OnCreate) and then calls
    /// <see cref="InitializationComplete"/> from the UI loop.
    /// </summary>
    public abstract class MvxSplashScreenActivity : Activity
    {
        /// <summary>No splash layout.</summary>
        protected const int NoContent = 0;
        private readonly int _resourceId;

        /// <summary>Creates the splash screen showing the given layout (or none).</summary>
        protected MvxSplashScreenActivity(int resourceId = NoContent)
        {
            _resourceId = resourceId;
        }

        /// <summary>Runs when setup is done; the default starts the registered app start.</summary>
        public virtual void InitializationComplete()
        {
            if (Mvx.TryResolve<IMvxAppStart>(out var start))
            {
                start.Start();
            }
        }

        /// <summary>Shows the layout, runs setup, then queues <see cref="InitializationComplete"/>.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (_resourceId != NoContent)
            {
                SetContentView(_resourceId);
            }

            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            new Handler(Looper.MainLooper).Post(InitializationComplete);
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    using MvvmCross.Droid.Views;

    /// <summary>
    /// AppCompat activity showing a view model. OnCreate loads the view model (from the request in the
    /// intent, else by the generic type) unless one was set; <see cref="SetContentView(int)"/> inflates
    /// through <see cref="BindingContext"/>, so the layout's bindings read the view model.
    /// </summary>
    public class MvxAppCompatActivity : Android.Support.V7.App.AppCompatActivity, IMvxAndroidView, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        /// <summary>Creates the activity and its binding context.</summary>
        public MvxAppCompatActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        /// <summary>The activity's binding context.</summary>
        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        /// <summary>The object the layout's bindings read.</summary>
        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>The view model (the data context).</summary>
        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        /// <summary>Inflates the layout into the content frame with bindings.</summary>
        public override void SetContentView(int layoutResID)
        {
            var content = FindViewById<ViewGroup>(Android.Resource.Id.Content);
            content.RemoveAllViews();
            BindingContext.BindingInflate(layoutResID, content, true);
        }

        /// <summary>Called after <see cref="ViewModel"/> was set.</summary>
        protected virtual void OnViewModelSet()
        {
        }

        /// <summary>Loads the view model when none was set.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ViewModel == null)
            {
                var viewModel = MvxAndroidViewsContainer.LoadViewModel(GetType(), Intent?.Extras, this);
                if (viewModel != null)
                {
                    ViewModel = viewModel;
                }
            }
        }

        /// <summary>Clears the bindings.</summary>
        protected override void OnDestroy()
        {
            BindingContext.ClearAllBindings();
            base.OnDestroy();
        }
    }

    /// <summary>AppCompat activity showing a <typeparamref name="TViewModel"/>.</summary>
    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        /// <summary>The view model.</summary>
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    using MvvmCross.Droid.Views;

    /// <summary>
    /// Support fragment showing a view model. OnCreate loads the view model (from a request in
    /// <see cref="Android.Support.V4.App.Fragment.Arguments"/>, else by the generic type) unless one was
    /// set, e.g. by a presenter; inflate the view with <c>BindingContext.BindingInflate(layoutId, container, false)</c>.
    /// </summary>
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxAndroidView, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        /// <summary>Creates the fragment and its binding context (inflating with the activity's inflater).</summary>
        public MvxFragment()
        {
            BindingContext = new MvxAndroidBindingContext(null, this);
        }

        /// <summary>The fragment's binding context.</summary>
        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        /// <summary>The activity's inflater (the application's before the fragment is attached).</summary>
        public LayoutInflater LayoutInflater => Activity?.LayoutInflater ?? LayoutInflater.From(Application.Context);

        /// <summary>The object the view's bindings read.</summary>
        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>The view model (the data context).</summary>
        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        /// <summary>Loads the view model when none was set.</summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ViewModel == null)
            {
                var viewModel = MvxAndroidViewsContainer.LoadViewModel(GetType(), Arguments, Context ?? Application.Context);
                if (viewModel != null)
                {
                    ViewModel = viewModel;
                }
            }
        }

        /// <summary>Clears the bindings of the view being removed.</summary>
        public override void OnDestroyView()
        {
            BindingContext.ClearAllBindings();
            base.OnDestroyView();
        }

        /// <summary>Called after <see cref="ViewModel"/> was set.</summary>
        protected virtual void OnViewModelSet()
        {
        }
    }

    /// <summary>Support fragment showing a <typeparamref name="TViewModel"/>.</summary>
    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        /// <summary>The view model.</summary>
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
