// Replaces the maker's missing Teltetec.Core.Infrastructure.Json.ParseHelper.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Infrastructure.Json
{
    /// <summary>
    /// Helpers for reading API JSON.
    /// </summary>
    public static class ParseHelper
    {
        /// <summary>
        /// Reads the array under <paramref name="arrayKey"/> of a JSON object as a list; an empty list
        /// when the key is missing or null.
        /// </summary>
        public static List<T> CreateList<T>(string json, string arrayKey)
        {
            var token = JObject.Parse(json)[arrayKey];
            return token == null || token.Type == JTokenType.Null ? new List<T>() : token.ToObject<List<T>>();
        }
    }
}
