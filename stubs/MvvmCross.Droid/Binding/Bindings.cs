// Replacement of MvvmCross's Android layer (not served by any registry): the binding engine behind
// layout bindings: target bindings and their registry, the "MvxBind" description parser (Swiss and the
// Tibet converter-call form), source path observation, binding contexts and the non-generic
// enumerable helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.WeakSubscription;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>Arguments of <see cref="IMvxTargetBinding.ValueChanged"/>: the target's new value.</summary>
    public class MvxTargetChangedEventArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        /// <summary>The value the target now holds.</summary>
        public object Value { get; }
    }

    /// <summary>Writes values into one property of a target (a view) and, for two-way bindings, reports its changes.</summary>
    public interface IMvxTargetBinding : IDisposable
    {
        /// <summary>The type of value the target takes; source values are converted to it when possible.</summary>
        Type TargetType { get; }

        /// <summary>The mode used when the binding description names none.</summary>
        MvxBindingMode DefaultMode { get; }

        /// <summary>Puts a value into the target.</summary>
        void SetValue(object value);

        /// <summary>Starts listening to the target (called for two-way and to-source bindings).</summary>
        void SubscribeToEvents();

        /// <summary>Raised when the target's value changes from the view side.</summary>
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    /// <summary>Base of target bindings: holds the target and raises <see cref="ValueChanged"/>.</summary>
    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        /// <summary>Creates the binding for a target.</summary>
        protected MvxTargetBinding(object target)
        {
            Target = target;
        }

        /// <inheritdoc/>
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        /// <summary>The bound object.</summary>
        protected object Target { get; private set; }

        /// <inheritdoc/>
        public abstract Type TargetType { get; }

        /// <inheritdoc/>
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        /// <inheritdoc/>
        public abstract void SetValue(object value);

        /// <summary>Starts listening to the target; bindings that report changes override it.</summary>
        public virtual void SubscribeToEvents()
        {
        }

        /// <summary>Releases the binding.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Reports a new target value to the binding (and from there to the source).</summary>
        protected virtual void FireValueChanged(object newValue)
        {
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        }

        /// <summary>Drops the listeners and the target; subclasses also detach their own handlers.</summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                ValueChanged = null;
                Target = null;
            }
        }
    }

    /// <summary>
    /// Target binding that writes through <see cref="SetValueImpl"/>: null becomes the default of a value
    /// <see cref="MvxTargetBinding.TargetType"/>, and changes the target reports while a value is being
    /// written are not echoed back to the source.
    /// </summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        /// <summary>Creates the binding for a target.</summary>
        protected MvxConvertingTargetBinding(object target) : base(target)
        {
        }

        /// <inheritdoc/>
        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
            {
                return;
            }

            if (value == null && TargetType.IsValueType && Nullable.GetUnderlyingType(TargetType) == null)
            {
                value = Activator.CreateInstance(TargetType);
            }

            _isUpdatingTarget = true;
            try
            {
                SetValueImpl(target, value);
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        /// <summary>Writes the value into the target.</summary>
        protected abstract void SetValueImpl(object target, object value);

        /// <inheritdoc/>
        protected override void FireValueChanged(object newValue)
        {
            if (!_isUpdatingTarget)
            {
                base.FireValueChanged(newValue);
            }
        }
    }

    /// <summary>
    /// Binds a public property of the target found by reflection. When the target has an event named
    /// <c>{Property}Changed</c> or <c>{Property}Change</c> the binding is two-way by default and reports
    /// the property's value whenever that event fires.
    /// </summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        private static readonly MethodInfo OnTargetEventMethod = typeof(MvxPropertyInfoTargetBinding).GetMethod(nameof(OnTargetEvent), BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly PropertyInfo _property;
        private readonly EventInfo _changedEvent;
        private Delegate _handler;

        /// <summary>Creates the binding of a target's property.</summary>
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
            _changedEvent = target.GetType().GetEvent(property.Name + "Changed") ?? target.GetType().GetEvent(property.Name + "Change");
        }

        /// <inheritdoc/>
        public override Type TargetType => _property.PropertyType;

        /// <inheritdoc/>
        public override MvxBindingMode DefaultMode => _changedEvent != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        /// <inheritdoc/>
        public override void SubscribeToEvents()
        {
            if (_changedEvent == null || _handler != null || Target == null)
            {
                return;
            }

            try
            {
                _handler = Delegate.CreateDelegate(_changedEvent.EventHandlerType, this, OnTargetEventMethod);
                _changedEvent.AddEventHandler(Target, _handler);
            }
            catch (ArgumentException)
            {
                _handler = null;
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "{0}.{1}: cannot listen to {2}; binding one way", Target.GetType().Name, _property.Name, _changedEvent.Name);
            }
        }

        /// <inheritdoc/>
        protected override void SetValueImpl(object target, object value)
        {
            if (!_property.CanWrite)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "{0}.{1} has no setter", target.GetType().Name, _property.Name);
                return;
            }

            if (!Equals(_property.GetValue(target), value))
            {
                _property.SetValue(target, value);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _handler != null && Target != null)
            {
                _changedEvent.RemoveEventHandler(Target, _handler);
                _handler = null;
            }

            base.Dispose(isDisposing);
        }

        private void OnTargetEvent(object sender, EventArgs args)
        {
            if (Target != null)
            {
                FireValueChanged(_property.GetValue(Target));
            }
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>A target type and binding name a factory serves.</summary>
    public class MvxTypeAndNamePair
    {
        /// <summary>Creates the pair.</summary>
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        /// <summary>The target type (subclasses match too).</summary>
        public Type Type { get; }

        /// <summary>The binding name, as written before the source in "MvxBind".</summary>
        public string Name { get; }
    }

    /// <summary>Creates target bindings for the target types and names it lists.</summary>
    public interface IMvxPluginTargetBindingFactory
    {
        /// <summary>What the factory serves.</summary>
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }

        /// <summary>Creates the binding of a target (null when it cannot).</summary>
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    /// <summary>Takes target binding factories (filled by setup's <c>FillTargetFactories</c>).</summary>
    public interface IMvxTargetBindingFactoryRegistry
    {
        /// <summary>Adds a factory.</summary>
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    /// <summary>Creates the target binding for a target object and binding name.</summary>
    public interface IMvxTargetBindingFactory
    {
        /// <summary>The binding, or null when the target has nothing of that name.</summary>
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    /// <summary>Factory of one binding name for targets of type <typeparamref name="TTarget"/>.</summary>
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        /// <summary>Creates the factory of <paramref name="targetName"/> bindings.</summary>
        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetName = targetName;
            _targetBindingCreator = targetBindingCreator ?? throw new ArgumentNullException(nameof(targetBindingCreator));
        }

        /// <inheritdoc/>
        public IEnumerable<MvxTypeAndNamePair> SupportedTypes => new[] { new MvxTypeAndNamePair(typeof(TTarget), _targetName) };

        /// <inheritdoc/>
        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            return target is TTarget typed ? _targetBindingCreator(typed) : null;
        }
    }

    /// <summary>
    /// The registry of target binding factories. A binding name is served by the registered factory of
    /// the most derived type the target is (the first registered among equals), else by reflection on
    /// a public property of that name (<see cref="MvxPropertyInfoTargetBinding"/>).
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry, IMvxTargetBindingFactory
    {
        private readonly List<(MvxTypeAndNamePair Pair, IMvxPluginTargetBindingFactory Factory)> _factories = new List<(MvxTypeAndNamePair, IMvxPluginTargetBindingFactory)>();

        /// <inheritdoc/>
        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            lock (_factories)
            {
                _factories.AddRange(factory.SupportedTypes.Select(pair => (pair, factory)));
            }
        }

        /// <inheritdoc/>
        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null)
            {
                return null;
            }

            List<(MvxTypeAndNamePair Pair, IMvxPluginTargetBindingFactory Factory)> candidates;
            lock (_factories)
            {
                candidates = _factories.Where(f => f.Pair.Name == targetName && f.Pair.Type.IsInstanceOfType(target)).ToList();
            }

            foreach (var candidate in candidates.OrderByDescending(c => Depth(c.Pair.Type)))
            {
                var binding = candidate.Factory.CreateBinding(target, targetName);
                if (binding != null)
                {
                    return binding;
                }
            }

            var property = MvxPropertyLookup.Find(target.GetType(), targetName);
            return property != null ? new MvxPropertyInfoTargetBinding(target, property) : null;
        }

        private static int Depth(Type type)
        {
            int depth = type.IsInterface ? 0 : 1;
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                depth++;
            }

            return depth;
        }
    }
}

namespace MvvmCross.Binding.Bindings
{
    /// <summary>Finds public instance properties by name, the most derived declaration first (so hiding "new" properties win).</summary>
    public static class MvxPropertyLookup
    {
        /// <summary>The readable, non-indexed public property of that name, or null.</summary>
        public static PropertyInfo Find(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }

            return type.IsInterface
                ? type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null)
                : null;
        }
    }

    /// <summary>One binding of a "MvxBind" description: target name, source, converter, parameter, fallback and mode.</summary>
    public class MvxBindingDescription
    {
        /// <summary>The target binding name (e.g. Text, Click, ItemsSource).</summary>
        public string TargetName { get; set; }

        /// <summary>The source expression.</summary>
        public MvxSourceDescription Source { get; set; }

        /// <summary>Name of the converter (Converter=...), or null.</summary>
        public string Converter { get; set; }

        /// <summary>The converter parameter (ConverterParameter=...), a literal or a path.</summary>
        public MvxSourceDescription ConverterParameter { get; set; }

        /// <summary>Whether a FallbackValue was given.</summary>
        public bool HasFallback { get; set; }

        /// <summary>The value set when the source cannot be read or converted.</summary>
        public object FallbackValue { get; set; }

        /// <summary>The mode (Mode=...), Default when not given.</summary>
        public MvxBindingMode Mode { get; set; }
    }

    /// <summary>A source expression: a path (<c>.</c> is the data context itself), a literal, or a converter call <c>Name(value[, parameter])</c>.</summary>
    public class MvxSourceDescription
    {
        /// <summary>The dotted property path (null for literals and calls).</summary>
        public string Path { get; set; }

        /// <summary>Whether this is a literal.</summary>
        public bool IsLiteral { get; set; }

        /// <summary>The literal value.</summary>
        public object Literal { get; set; }

        /// <summary>Converter name of a call.</summary>
        public string Function { get; set; }

        /// <summary>Arguments of a call: the value to convert, then the converter parameter.</summary>
        public List<MvxSourceDescription> Arguments { get; set; }
    }

    /// <summary>
    /// Parses "MvxBind" text: bindings separated by ';', each <c>Target Source[, Converter=Name][, ConverterParameter=X][, FallbackValue=X][, Mode=TwoWay]</c>.
    /// A missing source binds the whole data context. Literals are quoted strings, numbers, true, false or null.
    /// </summary>
    public static class MvxBindingDescriptionParser
    {
        /// <summary>Parses the descriptions; malformed parts are traced and left out.</summary>
        public static List<MvxBindingDescription> Parse(string text)
        {
            var result = new List<MvxBindingDescription>();
            foreach (var part in SplitTopLevel(text ?? string.Empty, ';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                try
                {
                    result.Add(ParseOne(part));
                }
                catch (FormatException exception)
                {
                    MvxBindingTrace.Trace(MvxTraceLevel.Error, "Cannot parse binding '{0}': {1}", part, exception.Message);
                }
            }

            return result;
        }

        private static MvxBindingDescription ParseOne(string text)
        {
            int space = 0;
            while (space < text.Length && !char.IsWhiteSpace(text[space]) && text[space] != ',')
            {
                space++;
            }

            var description = new MvxBindingDescription { TargetName = text.Substring(0, space), Mode = MvxBindingMode.Default };
            var clauses = SplitTopLevel(text.Substring(space), ',').Select(c => c.Trim()).ToList();
            description.Source = ParseExpression(clauses.Count > 0 && !IsKeyValue(clauses[0]) ? clauses[0] : ".");
            foreach (var clause in clauses.Skip(clauses.Count > 0 && !IsKeyValue(clauses[0]) ? 1 : 0))
            {
                int equals = clause.IndexOf('=');
                if (equals < 0)
                {
                    throw new FormatException($"expected Key=Value, found '{clause}'");
                }

                string key = clause.Substring(0, equals).Trim(), value = clause.Substring(equals + 1).Trim();
                switch (key)
                {
                    case "Converter":
                        description.Converter = value;
                        break;
                    case "ConverterParameter":
                        description.ConverterParameter = ParseExpression(value);
                        break;
                    case "FallbackValue":
                        description.HasFallback = true;
                        description.FallbackValue = ParseLiteral(value, out var literal) ? literal : value;
                        break;
                    case "Mode":
                        description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
                        break;
                    default:
                        throw new FormatException($"unknown key '{key}'");
                }
            }

            return description;
        }

        private static bool IsKeyValue(string clause)
        {
            int equals = clause.IndexOf('='), other = clause.IndexOfAny(new[] { '(', '\'', '"' });
            return equals > 0 && (other < 0 || other > equals);
        }

        private static MvxSourceDescription ParseExpression(string text)
        {
            text = text.Trim();
            if (ParseLiteral(text, out var literal))
            {
                return new MvxSourceDescription { IsLiteral = true, Literal = literal };
            }

            int open = text.IndexOf('(');
            if (open > 0 && text.EndsWith(")", StringComparison.Ordinal))
            {
                return new MvxSourceDescription
                {
                    Function = text.Substring(0, open).Trim(),
                    Arguments = SplitTopLevel(text.Substring(open + 1, text.Length - open - 2), ',').Select(ParseExpression).ToList()
                };
            }

            if (text.IndexOfAny(new[] { '(', ')', '\'', '"', ' ' }) >= 0)
            {
                throw new FormatException($"bad source '{text}'");
            }

            return new MvxSourceDescription { Path = text.Length == 0 ? "." : text };
        }

        private static bool ParseLiteral(string text, out object value)
        {
            value = null;
            if (text.Length >= 2 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
            {
                value = text.Substring(1, text.Length - 2);
                return true;
            }

            switch (text)
            {
                case "true":
                    value = true;
                    return true;
                case "false":
                    value = false;
                    return true;
                case "null":
                    return true;
            }

            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer))
            {
                value = integer;
                return true;
            }

            if (text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '-')
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                value = number;
                return true;
            }

            return false;
        }

        private static List<string> SplitTopLevel(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            parts.Add(text.Substring(start));
            return parts.Count == 1 && parts[0].Trim().Length == 0 ? new List<string>() : parts;
        }
    }

    /// <summary>A source value read against a data context; raises <see cref="Changed"/> (on the main thread) when it may have changed.</summary>
    public abstract class MvxSourceStep : IDisposable
    {
        private object _dataContext;

        /// <summary>Raised when the value may have changed.</summary>
        public event EventHandler Changed;

        /// <summary>The object paths are read from.</summary>
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                OnDataContextChanged();
            }
        }

        /// <summary>Type of value wanted by the consumer (passed to converters).</summary>
        public Type TargetType { get; set; } = typeof(object);

        /// <summary>Builds the step for a source description.</summary>
        public static MvxSourceStep Create(MvxSourceDescription description)
        {
            if (description.IsLiteral)
            {
                return new MvxLiteralSourceStep(description.Literal);
            }

            if (description.Function != null)
            {
                var arguments = description.Arguments ?? new List<MvxSourceDescription>();
                return new MvxConverterSourceStep(
                    description.Function,
                    arguments.Count > 0 ? Create(arguments[0]) : new MvxPathSourceStep("."),
                    arguments.Count > 1 ? Create(arguments[1]) : null);
            }

            return new MvxPathSourceStep(description.Path);
        }

        /// <summary>Reads the value; false when it cannot be read (no data context, missing property, failed conversion).</summary>
        public abstract bool TryGetValue(out object value);

        /// <summary>Writes a value back to the source; false when it cannot.</summary>
        public virtual bool TrySetValue(object value) => false;

        /// <summary>Stops observing the source.</summary>
        public virtual void Dispose()
        {
            Changed = null;
        }

        /// <summary>Called after the data context changed (without raising <see cref="Changed"/>).</summary>
        protected virtual void OnDataContextChanged()
        {
        }

        /// <summary>Raises <see cref="Changed"/> on the main thread.</summary>
        protected void RaiseChanged()
        {
            MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(() => Changed?.Invoke(this, EventArgs.Empty));
        }
    }

    /// <summary>A constant.</summary>
    public class MvxLiteralSourceStep : MvxSourceStep
    {
        private readonly object _value;

        /// <summary>Creates the step.</summary>
        public MvxLiteralSourceStep(object value)
        {
            _value = value;
        }

        /// <inheritdoc/>
        public override bool TryGetValue(out object value)
        {
            value = _value;
            return true;
        }
    }

    /// <summary>
    /// A dotted property path read from the data context ("." is the data context itself). Every object
    /// along the path that implements INotifyPropertyChanged is observed through weak subscriptions.
    /// </summary>
    public class MvxPathSourceStep : MvxSourceStep
    {
        private readonly string[] _parts;
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        private object _leafOwner;
        private PropertyInfo _leafProperty;
        private bool _resolved;

        /// <summary>Creates the step for a path.</summary>
        public MvxPathSourceStep(string path)
        {
            _parts = path == null || path.Trim() == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        /// <inheritdoc/>
        public override bool TryGetValue(out object value)
        {
            value = null;
            if (!_resolved)
            {
                return false;
            }

            value = _leafProperty == null ? DataContext : _leafProperty.GetValue(_leafOwner);
            return true;
        }

        /// <inheritdoc/>
        public override bool TrySetValue(object value)
        {
            if (!_resolved || _leafProperty == null || !_leafProperty.CanWrite || _leafProperty.SetMethod?.IsPublic != true)
            {
                return false;
            }

            if (!MvxParameterValues.TryConvert(value, _leafProperty.PropertyType, out var converted))
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Cannot put '{0}' into {1}.{2}", value, _leafOwner.GetType().Name, _leafProperty.Name);
                return false;
            }

            _leafProperty.SetValue(_leafOwner, converted);
            return true;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            Unsubscribe();
            base.Dispose();
        }

        /// <inheritdoc/>
        protected override void OnDataContextChanged()
        {
            Resolve();
        }

        private void Resolve()
        {
            Unsubscribe();
            _leafOwner = null;
            _leafProperty = null;
            var current = DataContext;
            _resolved = current != null;
            for (int i = 0; i < _parts.Length && _resolved; i++)
            {
                if (current == null)
                {
                    _resolved = false;
                    break;
                }

                var part = _parts[i];
                if (current is INotifyPropertyChanged notifying)
                {
                    _subscriptions.Add(notifying.WeakSubscribe((sender, args) => OnSourcePropertyChanged(part, args.PropertyName)));
                }

                var property = MvxPropertyLookup.Find(current.GetType(), part);
                if (property == null)
                {
                    MvxBindingTrace.Trace(MvxTraceLevel.Warning, "{0} has no property {1}", current.GetType().Name, part);
                    _resolved = false;
                    break;
                }

                if (i == _parts.Length - 1)
                {
                    _leafOwner = current;
                    _leafProperty = property;
                }
                else
                {
                    current = property.GetValue(current);
                }
            }
        }

        private void OnSourcePropertyChanged(string part, string changed)
        {
            if (string.IsNullOrEmpty(changed) || changed == part)
            {
                MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(() =>
                {
                    Resolve();
                    RaiseChanged();
                });
            }
        }

        private void Unsubscribe()
        {
            _subscriptions.ForEach(s => s.Dispose());
            _subscriptions.Clear();
        }
    }

    /// <summary>A converter applied to a value step, with an optional parameter step (a literal or a path).</summary>
    public class MvxConverterSourceStep : MvxSourceStep
    {
        private readonly string _converterName;
        private readonly MvxSourceStep _value;
        private readonly MvxSourceStep _parameter;
        private IMvxValueConverter _converter;

        /// <summary>Creates the step; the converter is looked up by name when first used.</summary>
        public MvxConverterSourceStep(string converterName, MvxSourceStep value, MvxSourceStep parameter)
        {
            _converterName = converterName;
            _value = value;
            _parameter = parameter;
            _value.Changed += (sender, args) => RaiseChanged();
            if (_parameter != null)
            {
                _parameter.Changed += (sender, args) => RaiseChanged();
            }
        }

        private IMvxValueConverter Converter
        {
            get
            {
                if (_converter == null && Mvx.TryResolve<IMvxValueConverterLookup>(out var lookup))
                {
                    _converter = lookup.Find(_converterName);
                }

                return _converter;
            }
        }

        /// <inheritdoc/>
        public override bool TryGetValue(out object value)
        {
            if (!_value.TryGetValue(out var source))
            {
                value = null;
                return false;
            }

            var converter = Converter;
            if (converter == null)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "No value converter named {0}; value passed unconverted", _converterName);
                value = source;
                return true;
            }

            try
            {
                value = converter.Convert(source, TargetType, Parameter(), CultureInfo.CurrentUICulture);
                return true;
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Converter {0} failed on '{1}': {2}", _converterName, source, exception.Message);
                value = null;
                return false;
            }
        }

        /// <inheritdoc/>
        public override bool TrySetValue(object value)
        {
            var converter = Converter;
            if (converter == null)
            {
                return _value.TrySetValue(value);
            }

            try
            {
                return _value.TrySetValue(converter.ConvertBack(value, typeof(object), Parameter(), CultureInfo.CurrentUICulture));
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Converter {0} cannot convert back '{1}': {2}", _converterName, value, exception.Message);
                return false;
            }
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            _value.Dispose();
            _parameter?.Dispose();
            base.Dispose();
        }

        /// <inheritdoc/>
        protected override void OnDataContextChanged()
        {
            _value.DataContext = DataContext;
            if (_parameter != null)
            {
                _parameter.DataContext = DataContext;
            }
        }

        private object Parameter()
        {
            return _parameter != null && _parameter.TryGetValue(out var parameter) ? parameter : null;
        }
    }

    /// <summary>
    /// A live binding between a source step and a target binding, in the description's mode (or the
    /// target's default): source changes go to the target (converted to its <see cref="IMvxTargetBinding.TargetType"/>
    /// when possible), target changes go back for two-way and to-source modes.
    /// </summary>
    public class MvxFullBinding : IDisposable
    {
        private readonly MvxBindingDescription _description;
        private readonly MvxSourceStep _source;
        private readonly MvxBindingMode _mode;
        private IMvxTargetBinding _target;

        /// <summary>Creates the binding; nothing is read until <see cref="DataContext"/> is set.</summary>
        public MvxFullBinding(MvxBindingDescription description, IMvxTargetBinding target)
        {
            _description = description;
            _target = target;
            _mode = description.Mode == MvxBindingMode.Default ? target.DefaultMode : description.Mode;
            _source = MvxSourceStep.Create(description.Source);
            if (description.Converter != null)
            {
                _source = new MvxConverterSourceStep(
                    description.Converter,
                    _source,
                    description.ConverterParameter == null ? null : MvxSourceStep.Create(description.ConverterParameter));
            }

            _source.TargetType = target.TargetType ?? typeof(object);
            if (_mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay)
            {
                _source.Changed += (sender, args) => UpdateTarget();
            }

            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                target.ValueChanged += OnTargetValueChanged;
                target.SubscribeToEvents();
            }
        }

        /// <summary>The data context; setting it re-reads the source and updates the target.</summary>
        public object DataContext
        {
            get => _source.DataContext;
            set
            {
                _source.DataContext = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                {
                    UpdateTarget();
                }
            }
        }

        /// <summary>Detaches from source and target.</summary>
        public void Dispose()
        {
            _source.Dispose();
            if (_target != null)
            {
                _target.ValueChanged -= OnTargetValueChanged;
                _target.Dispose();
                _target = null;
            }
        }

        private void UpdateTarget()
        {
            var target = _target;
            if (target == null)
            {
                return;
            }

            if (!_source.TryGetValue(out var value))
            {
                if (!_description.HasFallback)
                {
                    return;
                }

                value = _description.FallbackValue;
            }

            var targetType = target.TargetType;
            if (value != null && targetType != null && !targetType.IsInstanceOfType(value)
                && MvxParameterValues.TryConvert(value, targetType, out var converted))
            {
                value = converted;
            }

            try
            {
                target.SetValue(value);
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Setting {0} to '{1}' failed: {2}", _description.TargetName, value, exception);
            }
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs args)
        {
            try
            {
                _source.TrySetValue(args.Value);
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Writing {0} back to the source failed: {1}", _description.TargetName, exception);
            }
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>Holds bindings that all read from one data context.</summary>
    public interface IMvxBindingContext : IMvxDataConsumer
    {
        /// <summary>Disposes every binding of the context.</summary>
        void ClearAllBindings();
    }

    /// <summary>Something that owns a binding context (views, view holders).</summary>
    public interface IMvxBindingContextOwner
    {
        /// <summary>The binding context.</summary>
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>A binding context: setting <see cref="DataContext"/> re-evaluates every binding added to it.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<MvxFullBinding> _bindings = new List<MvxFullBinding>();
        private object _dataContext;

        /// <summary>Creates the context with an optional data context.</summary>
        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        /// <inheritdoc/>
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                {
                    binding.DataContext = value;
                }
            }
        }

        /// <summary>Creates the bindings a "MvxBind" text describes on a target and adds them (reading the current data context).</summary>
        public void AddBindings(object target, string bindingText)
        {
            var factory = MvxAndroidBindingServices.TargetFactory;
            foreach (var description in MvxBindingDescriptionParser.Parse(bindingText))
            {
                var targetBinding = factory.CreateBinding(target, description.TargetName);
                if (targetBinding == null)
                {
                    MvxBindingTrace.Trace(MvxTraceLevel.Warning, "{0} has no bindable {1}", target.GetType().Name, description.TargetName);
                    continue;
                }

                var binding = new MvxFullBinding(description, targetBinding);
                _bindings.Add(binding);
                binding.DataContext = _dataContext;
            }
        }

        /// <inheritdoc/>
        public void ClearAllBindings()
        {
            _bindings.ForEach(b => b.Dispose());
            _bindings.Clear();
        }
    }

    /// <summary>Services the binding engine resolves, with fallbacks when setup has not registered them.</summary>
    public static class MvxAndroidBindingServices
    {
        private static readonly object Lock = new object();

        /// <summary>The registered target binding factory; without setup, a registry with the Android defaults is registered.</summary>
        public static IMvxTargetBindingFactory TargetFactory
        {
            get
            {
                lock (Lock)
                {
                    if (!Mvx.TryResolve<IMvxTargetBindingFactory>(out var factory))
                    {
                        var registry = new MvxTargetBindingFactoryRegistry();
                        MvvmCross.Binding.Droid.Target.MvxAndroidTargetBindings.FillDefaults(registry);
                        Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
                        Mvx.RegisterSingleton<IMvxTargetBindingFactory>(registry);
                        factory = registry;
                    }

                    return factory;
                }
            }
        }
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    /// <summary>Counting and indexing on non-generic sequences (adapter item sources).</summary>
    public static class MvxEnumerableExtensions
    {
        /// <summary>Number of items (0 for null).</summary>
        public static int Count(this IEnumerable items)
        {
            if (items == null)
            {
                return 0;
            }

            if (items is ICollection collection)
            {
                return collection.Count;
            }

            int count = 0;
            var enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }

        /// <summary>The item at a position; throws ArgumentOutOfRangeException past the end.</summary>
        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items is IList list)
            {
                return list[position];
            }

            int index = 0;
            foreach (var item in items ?? new object[0])
            {
                if (index++ == position)
                {
                    return item;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(position), position, "past the end of the items");
        }
    }
}
