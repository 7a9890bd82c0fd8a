// Replaces the maker's missing Teltetec.DroidHelpers.Support.TypefaceCache.
using System;
using System.Collections.Concurrent;
using Android.Graphics;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.DroidHelpers.Support
{
    /// <summary>
    /// Font faces made from the app's font assets, each made once: creating a face from an asset is costly and
    /// every view asking for the same font should share it.
    /// </summary>
    public static class TypefaceCache
    {
        private static readonly ConcurrentDictionary<string, Typeface> _faces = new ConcurrentDictionary<string, Typeface>(StringComparer.Ordinal);

        /// <summary>
        /// The face of a font asset (e.g. "Roboto-Thin.ttf", also looked up under "fonts/"); the default face,
        /// with a warning, when the asset is missing.
        /// </summary>
        public static Typeface Get(string assetFileName)
        {
            if (string.IsNullOrEmpty(assetFileName))
            {
                return Typeface.Default;
            }

            return _faces.GetOrAdd(assetFileName, name =>
            {
                var assets = Android.App.Application.Context.Assets;
                foreach (var path in new[] { name, "fonts/" + name })
                {
                    try
                    {
                        return Typeface.CreateFromAsset(assets, path);
                    }
                    catch (Exception)
                    {
                        // Try the next location.
                    }
                }

                Logger.Warning($"TypefaceCache: font asset '{name}' not found, using the default face");
                return Typeface.Default;
            });
        }
    }
}
