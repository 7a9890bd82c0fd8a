/*
 * Models support FAQ content and loads it. SupportLibrary fetches it through GetSupportApiRequest
 * and caches it per device language for a day. SupportDocumentation.Parse turns the JSON object
 * into sections: each top-level property becomes a SupportSection named after it, and its value
 * becomes an array of SupportItem entries. Each SupportItem has a header and a list of questions
 * and answers. The requested language is reduced to a two-letter code, with zh mapped to zh-Hans
 * and en as the fallback.
 */
using Akavache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Raldalia.Core.Domain.Support.Model
{
    // serializing class
    public class SupportDocumentation
    {
        /// <summary>
        /// One entry per top-level JSON property, in document order. Entries may be null when
        /// CreateSection gets something other than a property.
        /// </summary>
        public SupportSection[] Sections { get; set; }

        #region Methods

        public static SupportDocumentation Parse(string content)
        {
            // The content must be a JSON object, or JObject.Parse throws. Its child tokens are its
            // properties, and each one is passed to CreateSection.
            var jObject = JObject.Parse(content);
            return new SupportDocumentation
            {
                Sections = jObject.Values<JToken>().Select(CreateSection).ToArray()
            };
        }

        public static SupportSection CreateSection(JToken token)
        {
            var jProperty = token as JProperty;

            // A token that is not a property gives a null entry in Sections rather than being
            // skipped.
            if (jProperty != null)
            {
                // token.First is the property's value. It is written back to JSON text and
                // deserialized as an array of SupportItem, so a non-array value fails.
                return new SupportSection
                {
                    Name = jProperty.Name,
                    Items = JsonConvert.DeserializeObject<SupportItem[]>(token.First.ToString())
                };
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// One entry within a section. The JSON keys "header" and "questions" map onto these
    /// properties.
    /// </summary>
    public class SupportItem
    {
        [JsonProperty("header")]
        public string Header { get; set; }

        [JsonProperty("questions")]
        public SupportQuestion[] Questions { get; set; }
    }

    public class SupportLibrary : ISupportLibrary
    {
        #region members

        private readonly Teltetec.Core.Infrastructure.Api.IApi _api;
        private readonly Teltetec.Core.Infrastructure.Caching.ICacheManager _cacheManager;
        private readonly Teltetec.Core.Infrastructure.Environment.IDeviceInformation _deviceInfo;

        #endregion

        #region Constructors

        public SupportLibrary(Teltetec.Core.Infrastructure.Api.IApi api, Teltetec.Core.Infrastructure.Caching.ICacheManager cacheManager, Teltetec.Core.Infrastructure.Environment.IDeviceInformation deviceInfo)
        {
            _api = api;
            _cacheManager = cacheManager;
            _deviceInfo = deviceInfo;
        }

        #endregion       

        #region ILibrary implementation

        /// <summary>
        /// With cacheOnlyIfPossible, a cached copy is returned if one exists; otherwise the
        /// document is fetched and stored. Without it, GetAndFetchLatest is given a fetch predicate
        /// that returns true for any cached timestamp. Both paths use the same key and a one-day
        /// expiry.
        /// </summary>
        public async System.Threading.Tasks.Task<SupportDocumentation> GetDocumentation(bool cacheOnlyIfPossible)
        {
            SupportDocumentation result;
            if (cacheOnlyIfPossible)
            {
                // The key uses the full lowercased device language, while the request sends only
                // the reduced code. For example, "en-GB" gives key "support_en-gb" but requests
                // "en", so en-GB and en-US are stored under separate keys.
                result = await _cacheManager.Cache.GetOrFetchObject(string.Format("support_{0}", _deviceInfo.Language.ToLowerInvariant()), FetchSupportDocumentation, DateTimeOffset.Now.Add(_cacheExpiry));
            }
            else
            {
                result = await _cacheManager.GetAndFetchLatest(string.Format("support_{0}", _deviceInfo.Language.ToLowerInvariant()), FetchSupportDocumentation, (DateTimeOffset offset) => { return true; }, DateTimeOffset.Now.Add(_cacheExpiry));
            }

            return result;
        }

        #endregion

        #region Private Methods

        private async System.Threading.Tasks.Task<SupportDocumentation> FetchSupportDocumentation()
        {
            // SetupRequest is passed as the callback that sets Language on the
            // GetSupportApiRequest.
            return await _api.MakeRequest<Api.GetSupportApiRequest, SupportDocumentation>(SetupRequest);
        }

        private void SetupRequest(Api.GetSupportApiRequest request)
        {
            //set the language that was selected by the user
            var regex = System.Text.RegularExpressions.Regex.Match(_deviceInfo.Language, @"^([a-z]{2})[\-_]?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            string lang = null;
            if (regex.Success)
            {
                lang = regex.Groups[1].Value.ToLowerInvariant();
            }

            switch (lang)
            {
                // Any Chinese variant, such as "zh-TW" or "zh_CN", is sent as "zh-Hans".
                case "zh":
                    request.Language = "zh-Hans";
                    break;

                default:
                    // When no two-letter prefix was found, the request falls back to "en".
                    request.Language = lang ?? "en";
                    break;
            }
        }

        #endregion



        #region Members

        /// <summary>
        /// Added to the current time on each call to give the cache expiry, one day ahead.
        /// </summary>
        private static TimeSpan _cacheExpiry = TimeSpan.FromDays(1);

        #endregion
    }

    public class SupportQuestion
    {
        /// <summary>
        /// The only constructor. Json.NET can build instances through it by matching the question
        /// and answer parameters to the JSON properties of the same names.
        /// </summary>
        public SupportQuestion(string question, string answer)
        {
            this.Question = question;
            this.Answer = answer;
        }

        #region Properties

        [JsonProperty("question")]
        public string Question { get; set; }

        [JsonProperty("answer")]
        public string Answer { get; set; }

        #endregion
    }

    public class SupportSection
    {
        #region Properties

        public string Name { get; set; }

        public SupportItem[] Items { get; set; }

        #endregion
    }

    /// <summary>
    /// Adds no members, so it has the same JSON shape as SupportItem.
    /// </summary>
    public class SupportLastResort : SupportItem
    {

    }
}
