// Replaces the maker's missing Teltetec.DroidHelpers.Support.ImageTransformationCache.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Square.Picasso;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.DroidHelpers.Support
{
    /// <summary>
    /// Image transformations by name: the app names its <see cref="ITransformation"/> classes (e.g.
    /// "BlurImageTransformation") and this finds them in the app's assembly and keeps one instance of each.
    /// </summary>
    public static class ImageTransformationCache
    {
        private static readonly ConcurrentDictionary<string, ITransformation> _instances = new ConcurrentDictionary<string, ITransformation>(StringComparer.Ordinal);
        private static string _assemblyName;

        /// <summary>Names the assembly (e.g. "Raldalia.Droid") whose transformation classes names refer to.</summary>
        public static void SetAssemblyName(string assemblyName)
        {
            _assemblyName = assemblyName;
            _instances.Clear();
        }

        /// <summary>
        /// The transformation of a class name (short or full) from the named assembly; null when the name is empty or
        /// no such transformation exists.
        /// </summary>
        public static ITransformation Get(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            return _instances.GetOrAdd(name, Create);
        }

        private static ITransformation Create(string name)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == _assemblyName);
            if (assembly == null && _assemblyName != null)
            {
                try
                {
                    assembly = Assembly.Load(_assemblyName);
                }
                catch (Exception e)
                {
                    Logger.Warning($"ImageTransformationCache: cannot load assembly '{_assemblyName}': {e.Message}");
                }
            }

            var type = assembly?.GetTypes().FirstOrDefault(t => typeof(ITransformation).IsAssignableFrom(t) && !t.IsAbstract
                && (t.Name == name || t.FullName == name));
            if (type == null)
            {
                Logger.Warning($"ImageTransformationCache: no transformation '{name}' in '{_assemblyName}'");
                return null;
            }

            return (ITransformation)Activator.CreateInstance(type);
        }
    }
}
