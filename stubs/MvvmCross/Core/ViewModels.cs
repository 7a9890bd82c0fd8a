// Replacement of MvvmCross core (not served by any registry): bundles, requests, presentation hints,
// view models, navigation, the view model locator and loader, the application and app start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Core.Navigation
{
    /// <summary>Navigation service contract; the app navigates through <c>MvxNavigatingObject.ShowViewModel</c>, so it has no members.</summary>
    public interface IMvxNavigationService
    {
    }
}

namespace MvvmCross.Core.ViewModels
{
    /// <summary>A set of named string values (navigation parameters, presentation values, saved state).</summary>
    public interface IMvxBundle
    {
        /// <summary>The values by name.</summary>
        IDictionary<string, string> Data { get; }
    }

    /// <summary>Default <see cref="IMvxBundle"/>.</summary>
    public class MvxBundle : IMvxBundle
    {
        /// <summary>Creates an empty bundle.</summary>
        public MvxBundle() : this(null)
        {
        }

        /// <summary>Creates a bundle holding a copy of the given values.</summary>
        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
        }

        /// <inheritdoc/>
        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Something the presenter is asked to do besides showing a view model.</summary>
    public abstract class MvxPresentationHint
    {
        /// <summary>Creates the hint.</summary>
        protected MvxPresentationHint()
        {
        }
    }

    /// <summary>Asks the presenter to close the view of a view model (sent by <c>Close(viewModel)</c>).</summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        /// <summary>Creates the hint for the given view model.</summary>
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        /// <summary>The view model whose view is to close (presenters may match by its type).</summary>
        public IMvxViewModel ViewModelToClose { get; }
    }

    /// <summary>A request to show a view model: its type, its Init parameters and presentation values.</summary>
    public class MvxViewModelRequest
    {
        /// <summary>Creates an empty request.</summary>
        public MvxViewModelRequest()
        {
            ParameterValues = new Dictionary<string, string>();
            PresentationValues = new Dictionary<string, string>();
        }

        /// <summary>Creates a request for a view model type with parameter and presentation bundles (either may be null).</summary>
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle)
        {
            ViewModelType = viewModelType;
            ParameterValues = new Dictionary<string, string>(parameterBundle?.Data ?? new Dictionary<string, string>());
            PresentationValues = new Dictionary<string, string>(presentationBundle?.Data ?? new Dictionary<string, string>());
        }

        /// <summary>The view model type to show.</summary>
        public Type ViewModelType { get; set; }

        /// <summary>Values for the view model's Init parameters, by parameter name.</summary>
        public IDictionary<string, string> ParameterValues { get; set; }

        /// <summary>Values for the presenter (e.g. navigation flags).</summary>
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    /// <summary>View model lifecycle as driven by the loader: Init, ReloadState, Start; SaveState when the view saves.</summary>
    public interface IMvxViewModel
    {
        /// <summary>Receives the navigation parameters.</summary>
        void Init(IMvxBundle parameters);

        /// <summary>Receives saved state after a restore.</summary>
        void ReloadState(IMvxBundle state);

        /// <summary>Called once initialisation is complete.</summary>
        void Start();

        /// <summary>Writes state worth keeping into the bundle.</summary>
        void SaveState(IMvxBundle state);
    }

    /// <summary>Base for objects that navigate: builds requests and hands them to the registered <see cref="IMvxViewDispatcher"/>.</summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        /// <summary>The registered view dispatcher, or null when none is registered (e.g. in tests).</summary>
        protected IMvxViewDispatcher ViewDispatcher => Mvx.TryResolve<IMvxViewDispatcher>(out var dispatcher) ? dispatcher : null;

        /// <summary>
        /// Shows a view model. <paramref name="parameterValuesObject"/> may be an object whose public
        /// properties become the Init parameters, an <see cref="IMvxBundle"/> or a string dictionary.
        /// </summary>
        /// <returns>True when the request reached a view dispatcher.</returns>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterValuesObject, presentationBundle);
        }

        /// <summary>Shows a view model given by type; see <see cref="ShowViewModel{TViewModel}"/>.</summary>
        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null)
        {
            var request = new MvxViewModelRequest(
                viewModelType,
                new MvxBundle(MvxParameterValues.ToStringDictionary(parameterValuesObject)),
                presentationBundle);
            return Dispatch(dispatcher => dispatcher.ShowViewModel(request), "show " + viewModelType?.Name);
        }

        /// <summary>Sends a presentation hint to the presenter.</summary>
        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            return Dispatch(dispatcher => dispatcher.ChangePresentation(hint), "change presentation " + hint?.GetType().Name);
        }

        /// <summary>Asks the presenter to close the view model's view (a <see cref="MvxClosePresentationHint"/>).</summary>
        protected bool Close(IMvxViewModel viewModel)
        {
            return ChangePresentation(new MvxClosePresentationHint(viewModel));
        }

        private bool Dispatch(Func<IMvxViewDispatcher, bool> send, string what)
        {
            var dispatcher = ViewDispatcher;
            if (dispatcher == null)
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "No view dispatcher registered; cannot {0}", what);
                return false;
            }

            return send(dispatcher);
        }
    }

    /// <summary>
    /// View model base. Init(bundle) calls every public method named <c>Init</c>, binding its parameters
    /// by name from the bundle (see <see cref="MvxParameterValues"/>); ReloadState does the same for
    /// methods named <c>ReloadState</c>.
    /// </summary>
    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        /// <inheritdoc/>
        public virtual void Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters);
        }

        /// <inheritdoc/>
        public virtual void ReloadState(IMvxBundle state)
        {
            ReloadFromBundle(state);
        }

        /// <summary>Called after Init and ReloadState; a hook for subclasses, which the base leaves alone.</summary>
        public virtual void Start()
        {
        }

        /// <inheritdoc/>
        public virtual void SaveState(IMvxBundle state)
        {
            SaveStateToBundle(state);
        }

        /// <summary>Calls the public <c>Init</c> methods with values from the bundle.</summary>
        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
            MvxParameterValues.CallBundleMethods(this, "Init", parameters);
        }

        /// <summary>Calls the public <c>ReloadState</c> methods with values from the bundle.</summary>
        protected virtual void ReloadFromBundle(IMvxBundle state)
        {
            MvxParameterValues.CallBundleMethods(this, "ReloadState", state);
        }

        /// <summary>Writes into the bundle the public properties of what each parameterless public <c>SaveState</c> method returns.</summary>
        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
            var methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "SaveState" && m.GetParameters().Length == 0 && m.ReturnType != typeof(void));
            foreach (var method in methods)
            {
                foreach (var pair in MvxParameterValues.ToStringDictionary(method.Invoke(this, null)))
                {
                    bundle.Data[pair.Key] = pair.Value;
                }
            }
        }
    }

    /// <summary>Conversions between parameter objects, string bundles and method parameters.</summary>
    public static class MvxParameterValues
    {
        /// <summary>
        /// Turns a parameter object into a string dictionary: a bundle's or dictionary's entries, or else
        /// the object's public readable properties (values written with the invariant culture).
        /// </summary>
        public static IDictionary<string, string> ToStringDictionary(object parameterValuesObject)
        {
            switch (parameterValuesObject)
            {
                case null:
                    return new Dictionary<string, string>();
                case IMvxBundle bundle:
                    return new Dictionary<string, string>(bundle.Data);
                case IDictionary<string, string> strings:
                    return new Dictionary<string, string>(strings);
                case IDictionary<string, object> objects:
                    return objects.ToDictionary(p => p.Key, p => ToInvariantString(p.Value));
            }

            return parameterValuesObject.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => ToInvariantString(p.GetValue(parameterValuesObject)));
        }

        /// <summary>Writes a value as a string with the invariant culture (null stays null).</summary>
        public static string ToInvariantString(object value)
        {
            return value is IFormattable formattable
                ? formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture)
                : value?.ToString();
        }

        /// <summary>
        /// Converts a value (usually a string) to the target type: enums (by name or number), Guid, bool,
        /// nullable types, numbers and anything IConvertible.
        /// </summary>
        /// <returns>False when the value cannot be converted.</returns>
        public static bool TryConvert(object value, Type targetType, out object result)
        {
            result = null;
            var underlying = Nullable.GetUnderlyingType(targetType);
            if (value == null)
            {
                // Null fits reference and nullable types only.
                return !targetType.IsValueType || underlying != null;
            }

            var type = underlying ?? targetType;
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            try
            {
                if (value is string text)
                {
                    if (underlying != null && text.Length == 0)
                    {
                        return true;
                    }

                    if (type.IsEnum)
                    {
                        // The exact name first: an enum may hold names that differ only in case.
                        result = Enum.TryParse(type, text, false, out var exact) ? exact : Enum.Parse(type, text, true);
                    }
                    else if (type == typeof(Guid))
                    {
                        result = Guid.Parse(text);
                    }
                    else if (type == typeof(bool))
                    {
                        result = bool.Parse(text);
                    }
                    else if (type == typeof(Uri))
                    {
                        result = new Uri(text, UriKind.RelativeOrAbsolute);
                    }
                    else if (type == typeof(TimeSpan))
                    {
                        result = TimeSpan.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        result = Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                else if (type.IsEnum)
                {
                    result = Enum.ToObject(type, value);
                }
                else if (type == typeof(string))
                {
                    result = ToInvariantString(value);
                }
                else
                {
                    result = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                }

                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException
                                              || exception is OverflowException || exception is ArgumentException)
            {
                result = null;
                return false;
            }
        }

        /// <summary>The value a parameter gets when the bundle has none for it: its declared default, or the type's default.</summary>
        public static object DefaultFor(ParameterInfo parameter)
        {
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        /// <summary>
        /// Calls every public instance method of <paramref name="target"/> named <paramref name="methodName"/>
        /// (except the one taking an <see cref="IMvxBundle"/>), binding each parameter by name from the
        /// bundle; absent or unconvertible values get the parameter's default.
        /// </summary>
        public static void CallBundleMethods(object target, string methodName, IMvxBundle bundle)
        {
            var data = bundle?.Data ?? new Dictionary<string, string>();
            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == methodName && !m.IsGenericMethodDefinition)
                .Where(m => !m.GetParameters().Any(p => typeof(IMvxBundle).IsAssignableFrom(p.ParameterType)))
                .ToList();
            foreach (var method in methods)
            {
                var arguments = method.GetParameters().Select(p => ArgumentFor(p, data, target, method)).ToArray();
                try
                {
                    method.Invoke(target, arguments);
                }
                catch (TargetInvocationException exception) when (exception.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }
        }

        private static object ArgumentFor(ParameterInfo parameter, IDictionary<string, string> data, object target, MethodInfo method)
        {
            if (!data.TryGetValue(parameter.Name, out var text))
            {
                return DefaultFor(parameter);
            }

            if (TryConvert(text, parameter.ParameterType, out var value))
            {
                return value;
            }

            MvxTrace.Trace(MvxTraceLevel.Warning, "{0}.{1}: cannot convert '{2}' to {3} for parameter {4}; using its default",
                target.GetType().Name, method.Name, text, parameter.ParameterType.Name, parameter.Name);
            return DefaultFor(parameter);
        }
    }

    /// <summary>Starts the app (shows the first view model).</summary>
    public interface IMvxAppStart
    {
        /// <summary>Shows the first screen.</summary>
        void Start(object hint = null);
    }

    /// <summary>App start that shows one view model type.</summary>
    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
        /// <inheritdoc/>
        public void Start(object hint = null)
        {
            ShowViewModel<TViewModel>(hint);
        }
    }

    /// <summary>Creates view models by type.</summary>
    public interface IMvxViewModelLocator
    {
        /// <summary>Builds and initialises a view model.</summary>
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState);
    }

    /// <summary>Finds the locator for a request (implemented by the application).</summary>
    public interface IMvxViewModelLocatorCollection
    {
        /// <summary>The locator that builds the requested view model.</summary>
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }

    /// <summary>Locator that builds view models through IoC, then calls Init(parameters), ReloadState(savedState) and Start.</summary>
    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        /// <inheritdoc/>
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            if (viewModelType == null || !typeof(IMvxViewModel).IsAssignableFrom(viewModelType))
            {
                throw new MvxException($"Cannot load {viewModelType?.FullName ?? "(null)"}: not a view model type");
            }

            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            viewModel.Init(parameterValues ?? new MvxBundle());
            if (savedState != null)
            {
                viewModel.ReloadState(savedState);
            }

            viewModel.Start();
            return viewModel;
        }
    }

    /// <summary>Turns a request into a view model.</summary>
    public interface IMvxViewModelLoader
    {
        /// <summary>Builds the requested view model (savedState may be null).</summary>
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    /// <summary>
    /// Loader that uses the registered <see cref="IMvxViewModelLocator"/> if any, else the locator of the
    /// registered <see cref="IMvxViewModelLocatorCollection"/> (the application), else a default locator.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <inheritdoc/>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            var locator = Mvx.TryResolve<IMvxViewModelLocator>(out var registered) ? registered
                : Mvx.TryResolve<IMvxViewModelLocatorCollection>(out var collection) ? collection.FindViewModelLocator(request)
                : new MvxDefaultViewModelLocator();
            var viewModel = locator.Load(request.ViewModelType, new MvxBundle(request.ParameterValues), savedState);
            return viewModel ?? throw new MvxException($"The locator returned no view model for {request.ViewModelType?.FullName}");
        }
    }

    /// <summary>The application object created by setup.</summary>
    public interface IMvxApplication : IMvxViewModelLocatorCollection
    {
        /// <summary>Called by setup once the app is constructed and registered.</summary>
        void Initialize();
    }

    /// <summary>Application base: owns the view model locator and registers the app start.</summary>
    public class MvxApplication : IMvxApplication
    {
        private readonly object _lock = new object();
        private IMvxViewModelLocator _defaultLocator;

        /// <summary>Start-up hook for subclasses; the base has nothing to set up.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>The locator from <see cref="CreateDefaultViewModelLocator"/>, created once and used for every view model.</summary>
        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            lock (_lock)
            {
                return _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator());
            }
        }

        /// <summary>Registers the app start (resolvable as <see cref="IMvxAppStart"/>).</summary>
        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }

        /// <summary>Registers an app start that shows <typeparamref name="TViewModel"/>.</summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            RegisterAppStart(new MvxAppStart<TViewModel>());
        }

        /// <summary>Creates the locator used for all view models.</summary>
        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Platform.Core;

    /// <summary>Shows views for view model requests (platform specific).</summary>
    public interface IMvxViewPresenter
    {
        /// <summary>Shows the view for the request.</summary>
        void Show(MvxViewModelRequest request);

        /// <summary>Applies a presentation hint (close, custom hints...).</summary>
        void ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>Receives navigation from view models (any thread) and passes it on to the views.</summary>
    public interface IMvxViewDispatcher
    {
        /// <summary>Shows the requested view model.</summary>
        bool ShowViewModel(MvxViewModelRequest request);

        /// <summary>Passes a presentation hint on.</summary>
        bool ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>
    /// View dispatcher that hands requests to the registered <see cref="IMvxViewPresenter"/> on the main
    /// thread (through the registered <see cref="IMvxMainThreadDispatcher"/>).
    /// </summary>
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        /// <inheritdoc/>
        public bool ShowViewModel(MvxViewModelRequest request)
        {
            return OnPresenter(presenter => presenter.Show(request));
        }

        /// <inheritdoc/>
        public bool ChangePresentation(MvxPresentationHint hint)
        {
            return OnPresenter(presenter => presenter.ChangePresentation(hint));
        }

        private static bool OnPresenter(Action<IMvxViewPresenter> action)
        {
            if (!Mvx.TryResolve<IMvxViewPresenter>(out var presenter))
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "No view presenter registered");
                return false;
            }

            return MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(() => action(presenter));
        }
    }
}
