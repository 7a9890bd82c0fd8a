// Replaces the maker's missing Teltetec.Core.Infrastructure.Logging.SendLogs.ILogSender and LogSender.
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Infrastructure.Logging.SendLogs
{
    /// <summary>
    /// Sends the app's log to the cloud for support.
    /// </summary>
    public interface ILogSender
    {
        /// <summary>Uploads the collected log; true when the cloud took it.</summary>
        Task<bool> SendLogsAsync();
    }

    /// <summary>
    /// Uploads the lines kept by the <see cref="InMemoryLogWriter"/> set on <see cref="Logger.Instance"/>.
    /// </summary>
    public class LogSender : ILogSender
    {
        private readonly IApi _api;

        /// <summary>Creates the sender.</summary>
        public LogSender(IApi api)
        {
            _api = api;
        }

        /// <inheritdoc />
        public async Task<bool> SendLogsAsync()
        {
            var log = (Logger.Instance.LogWriter as InMemoryLogWriter)?.GetLog();
            if (string.IsNullOrEmpty(log))
            {
                Logger.Warning("No log collected to send");
                return false;
            }
            var sent = await _api.MakeRequest<SendLogsApiRequest, bool>(r => r.Log = log);
            Logger.Info(sent ? "Log sent" : "Sending the log failed");
            return sent;
        }
    }

    /// <summary>
    /// Uploads a log: POST v1/logs, text/plain body; any 2xx is success.
    /// </summary>
    public class SendLogsApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The log text.</summary>
        public string Log { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/logs";

        /// <inheritdoc />
        protected override System.Net.Http.HttpMethod HttpMethod => System.Net.Http.HttpMethod.Post;

        /// <inheritdoc />
        protected override string RequestContentType => "text/plain";

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(Log);

        /// <inheritdoc />
        protected override string BuildRequestBody() => Log;

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }
}
