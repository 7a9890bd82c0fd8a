// Helper for the content request classes of Teltetec.Core.Domain (SearchBrowse, Playables, TasteProfile):
// builds escaped paths and query strings and reads the JSON envelopes of the responses.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.SearchBrowse.Api
{
    /// <summary>
    /// Paths, query strings and response reading shared by the content requests.
    /// </summary>
    internal static class RequestHelper
    {
        /// <summary>Joins path segments, escaping each one.</summary>
        public static string Path(params string[] segments) =>
            string.Join("/", segments.Select((s, i) => i == 0 ? s : Uri.EscapeDataString(s ?? string.Empty)));

        /// <summary>Appends the parameters that have a value as a query string (booleans in lower case).</summary>
        public static string Query(string path, params (string Key, object Value)[] parameters)
        {
            var set = parameters.Where(p => p.Value != null)
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value is bool b ? (b ? "true" : "false") : p.Value.ToString()))
                .ToList();
            return set.Count == 0 ? path : path + "?" + string.Join("&", set);
        }

        /// <summary>Reads the array under <paramref name="key"/> of a JSON object; empty when the key is absent.</summary>
        public static List<T> ReadList<T>(string json, string key) =>
            JObject.Parse(json)[key]?.ToObject<List<T>>() ?? new List<T>();

        /// <summary>Reads a JSON object as <typeparamref name="T"/>.</summary>
        public static T Read<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        /// <summary>The lower-case kind of a content object as the cloud names it ("playlist", "track", "radiostationgroup", "artist", "mymix", ...).</summary>
        public static string KindOf(object content) => content?.GetType().Name.ToLowerInvariant();
    }
}
