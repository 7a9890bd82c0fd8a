/*
 * Serves the home view: cached content is returned at once while a refresh runs in the background.
 * An empty or missing cache makes the caller wait for a fresh request instead. A refresh saves any
 * non-null response to the repository, so later calls see it.
 */
using Raldalia.Core.Domain.Views.Api;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using System.Threading;
using System;

namespace Raldalia.Core.Domain.Views.Model
{
    public class ViewContentStore : IViewContentStore
    {
        private readonly IApi _api;
        private readonly IViewRepository<Home> _homeRepo;
        private CancellationTokenSource _refreshToken;

        public ViewContentStore(IApi api,
            IViewRepository<Home> homeRepo)
        {
            _api = api;
            _homeRepo = homeRepo;
        }

        public async Task<Home> GetHomeView(Action<ApiErrorInfo> errorHandler = null)
        {
            var cachedContent = await _homeRepo.Load();
            // A cached Home with null or zero content counts as missing, so the caller waits for
            // the request and its own error handler.
            if (cachedContent?.Content == null || cachedContent.Content.Count == 0)
            {
                return await RefreshHome(errorHandler);
            }

            // Not awaited, and it runs with the default handler, so errors from this background
            // refresh go to the empty default handler and the caller keeps the cached copy.
            Task.Run(async () => await RefreshHome()).IgnoreResult();

            return cachedContent;
        }

        public async Task<Home> RefreshHome(Action<ApiErrorInfo> errorHandler = null)
        {
            _refreshToken?.Cancel();
            _refreshToken = new CancellationTokenSource();

            try
            {
                var home = await _api.MakeRequest<HomeViewApiRequest, Home, ApiErrorInfo>(errorHandler ?? DefaultErrorHandler);
                // A null response leaves the cache as it was.
                if (home != null)
                {
                    await _homeRepo.Save(home);
                }

                return home;
            }
            catch (TaskCanceledException)
            {
                // A cancelled request returns null, the same as no response.
                return null;
            }
        }

        private void DefaultErrorHandler(ApiErrorInfo err)
        {

        }
    }
}
