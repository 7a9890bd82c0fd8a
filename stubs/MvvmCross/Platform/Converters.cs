// Replacement of MvvmCross core (not served by any registry): value converters, the converter
// registry and MvxVisibility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Platform.UI
{
    /// <summary>Platform-neutral visibility (the Android Visibility binding maps it to view states).</summary>
    public enum MvxVisibility
    {
        /// <summary>Shown.</summary>
        Visible,

        /// <summary>Hidden and taking no space.</summary>
        Collapsed,

        /// <summary>Hidden but keeping its space.</summary>
        Hidden
    }
}

namespace MvvmCross.Platform.Converters
{
    /// <summary>Converts values between a source and a binding target.</summary>
    public interface IMvxValueConverter
    {
        /// <summary>Source value to target value.</summary>
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>Target value back to source value.</summary>
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>Typed converter base; the public untyped methods cast and call the typed overrides.</summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>Converts a source value (null becomes default(TFrom); other types are converted when possible).</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(Cast<TFrom>(value), targetType, parameter, culture);
        }

        /// <summary>Converts a target value back (null becomes default(TTo)).</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(Cast<TTo>(value), targetType, parameter, culture);
        }

        /// <summary>The conversion; a converter that does not override it passes values that already fit through.</summary>
        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TTo same ? same : throw new NotSupportedException($"{GetType().Name} does not convert {typeof(TFrom).Name} to {typeof(TTo).Name}");
        }

        /// <summary>The back conversion; a one-way converter leaves it alone and rejects values that do not already fit.</summary>
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TFrom same ? same : throw new NotSupportedException($"{GetType().Name} does not convert back to {typeof(TFrom).Name}");
        }

        private static T Cast<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }

            if (value is T typed)
            {
                return typed;
            }

            return MvxParameterValues.TryConvert(value, typeof(T), out var converted)
                ? (T)converted
                : throw new InvalidCastException($"Cannot use a {value.GetType().Name} as {typeof(T).Name}");
        }
    }

    /// <summary>Finds converters by name.</summary>
    public interface IMvxValueConverterLookup
    {
        /// <summary>The converter registered under the name, or null.</summary>
        IMvxValueConverter Find(string converterName);
    }

    /// <summary>Registers converters by name.</summary>
    public interface IMvxValueConverterRegistry
    {
        /// <summary>Registers (or replaces) a converter.</summary>
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    /// <summary>
    /// Thread-safe converter registry. Assembly scanning registers every public concrete
    /// <see cref="IMvxValueConverter"/> with a parameterless constructor under its class name without
    /// the "ValueConverter" or "Converter" suffix.
    /// </summary>
    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        /// <inheritdoc/>
        public IMvxValueConverter Find(string converterName)
        {
            lock (_converters)
            {
                return converterName != null && _converters.TryGetValue(converterName, out var converter) ? converter : null;
            }
        }

        /// <inheritdoc/>
        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter ?? throw new ArgumentNullException(nameof(converter));
            }
        }

        /// <summary>Registers the converters found in the assemblies.</summary>
        public void AddOrOverwriteFrom(IEnumerable<Assembly> assemblies)
        {
            var types = assemblies.Where(a => a != null).Distinct().SelectMany(a => a.GetExportedTypes())
                .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                            && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in types)
            {
                AddOrOverwrite(NameFor(type), (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        /// <summary>The registration name of a converter type.</summary>
        public static string NameFor(Type converterType)
        {
            var name = converterType.Name;
            foreach (var suffix in new[] { "ValueConverter", "Converter" })
            {
                if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
                {
                    return name.Substring(0, name.Length - suffix.Length);
                }
            }

            return name;
        }
    }
}
