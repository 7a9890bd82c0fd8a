// Replaces the maker's missing Teltetec.Core.Infrastructure.Analytics.IAnalyticsBatcher and AnalyticsBatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Teltetec.Core.Infrastructure.Analytics
{
    /// <summary>
    /// Collects analytics records and sends them to the cloud in batches.
    /// </summary>
    public interface IAnalyticsBatcher
    {
        /// <summary>Queues a record; a batch goes out when it is full or after a short wait.</summary>
        void Add(AnalyticsEvent analyticsEvent);

        /// <summary>Sends everything queued now.</summary>
        Task FlushAsync();
    }

    /// <summary>
    /// Queues records, stamps them with the phone's id and the app version, and posts them with
    /// <see cref="PostAnalyticsApiRequest"/> 20 at a time or 30 s after the first unsent one.
    /// Records that could not be sent are kept (up to 500) for the next batch.
    /// </summary>
    public class AnalyticsBatcher : IAnalyticsBatcher
    {
        private const int BatchSize = 20;
        private const int MaxQueued = 500;
        private static readonly TimeSpan FlushDelay = TimeSpan.FromSeconds(30);
        private readonly List<AnalyticsEvent> _queue = new List<AnalyticsEvent>();
        private bool _flushScheduled;
        private bool _flushing;

        /// <inheritdoc />
        public void Add(AnalyticsEvent analyticsEvent)
        {
            bool flushNow;
            lock (_queue)
            {
                _queue.Add(analyticsEvent);
                if (_queue.Count > MaxQueued)
                {
                    _queue.RemoveAt(0);
                }
                flushNow = _queue.Count >= BatchSize;
                if (!flushNow && !_flushScheduled)
                {
                    _flushScheduled = true;
                    Task.Delay(FlushDelay).ContinueWith(_ => FlushAsync()).Unwrap().AndLogExceptions();
                }
            }
            if (flushNow)
            {
                FlushAsync().AndLogExceptions();
            }
        }

        /// <inheritdoc />
        public async Task FlushAsync()
        {
            List<AnalyticsEvent> batch;
            lock (_queue)
            {
                _flushScheduled = false;
                if (_flushing || _queue.Count == 0)
                {
                    return;
                }
                _flushing = true;
                batch = _queue.ToList();
                _queue.Clear();
            }

            var sent = false;
            try
            {
                Stamp(batch);
                sent = await Mvx.Resolve<IApi>().MakeRequest<PostAnalyticsApiRequest, bool>(r => r.Events = batch).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Warning($"Sending analytics failed: {ex.Message}");
            }
            finally
            {
                lock (_queue)
                {
                    _flushing = false;
                    if (!sent)
                    {
                        _queue.InsertRange(0, batch.Skip(Math.Max(0, batch.Count + _queue.Count - MaxQueued)));
                    }
                }
            }
            Logger.Debug(sent ? $"Sent {batch.Count} analytics events" : $"Kept {batch.Count} analytics events for later");
        }

        private static void Stamp(List<AnalyticsEvent> batch)
        {
            Mvx.TryResolve<IDeviceInformation>(out var device);
            Mvx.TryResolve<IClientInformation>(out var client);
            foreach (var analyticsEvent in batch)
            {
                analyticsEvent.DeviceId = analyticsEvent.DeviceId ?? device?.UniqueIdentifier;
                analyticsEvent.AppVersion = analyticsEvent.AppVersion ?? client?.Version;
            }
        }
    }

    /// <summary>
    /// Posts analytics records: POST v1/analytics/events with a JSON array; any 2xx is success.
    /// </summary>
    public class PostAnalyticsApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The records.</summary>
        public List<AnalyticsEvent> Events { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/analytics/events";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override string RequestContentType => "application/json";

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        protected override bool ValidateRequest() => Events?.Count > 0;

        /// <inheritdoc />
        protected override string BuildRequestBody() => JsonConvert.SerializeObject(Events, RequestBodySerializationSettings);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }
}
