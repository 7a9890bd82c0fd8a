/*
 * Gets or refreshes the Home view, and each call takes an optional callback that receives
 * ApiErrorInfo.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Api;

namespace Raldalia.Core.Domain.Views.Model
{
	public interface IViewContentStore
	{
		Task<Home> GetHomeView(Action<ApiErrorInfo> errorHandler = null);

		Task<Home> RefreshHome(Action<ApiErrorInfo> errorHandler = null);
	}
}
