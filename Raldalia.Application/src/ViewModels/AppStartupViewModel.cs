/*
 * Startup screen view model that runs the startup workflow when it appears and then the base
 * appearing logic, with update prompts and config loading turned off.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Raldalia.Application.Services;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Application.ViewModels
{
	public class AppStartupViewModel : ViewModelBase
	{
		#region Fields
		private readonly IStartupWorkflow _startupWorkflow;
		#endregion

		#region Constructors
		public AppStartupViewModel(IStartupWorkflow startupWorkflow)
		{
			_startupWorkflow = startupWorkflow;
		}
		#endregion

		#region Properties
		public override bool SupportsUpdatePrompt {
			get { return false; }
		}
		protected override bool ShouldLoadConfig { get { return false; } }
		#endregion

		#region Methods
		public override async Task OnAppearing()
		{
			// ContinueWith runs base.OnAppearing whether OnStart completed or faulted.
			await _startupWorkflow.OnStart().ContinueWith(t => base.OnAppearing());
		}
		#endregion
	}
}
