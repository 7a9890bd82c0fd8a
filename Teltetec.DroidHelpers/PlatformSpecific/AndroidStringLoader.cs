// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidStringLoader.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Strings;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IStringLoader"/> over the app's string resources: a key is the name of a constant of the app's
    /// <c>Resource.String</c> class, whose text comes from the resources (in the phone's language).
    /// </summary>
    public class AndroidStringLoader : IStringLoader
    {
        private readonly Type _resourceStringClass;
        private readonly ConcurrentDictionary<string, int> _ids = new ConcurrentDictionary<string, int>(StringComparer.Ordinal);

        /// <summary>Creates the loader over the app's <c>Resource.String</c> class.</summary>
        public AndroidStringLoader(Type resourceStringClass)
        {
            _resourceStringClass = resourceStringClass ?? throw new ArgumentNullException(nameof(resourceStringClass));
        }

        /// <inheritdoc/>
        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            int id = _ids.GetOrAdd(key, name =>
                _resourceStringClass.GetField(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) is int value ? value : 0);
            if (id == 0)
            {
                return null;
            }

            try
            {
                return Android.App.Application.Context.Resources.GetString(id);
            }
            catch (Exception e)
            {
                Logger.Warning($"AndroidStringLoader: no text for '{key}': {e.Message}");
                return null;
            }
        }
    }
}
