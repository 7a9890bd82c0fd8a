/*
 * Mini player fragment, hosted as a single instance in the container RaldaliaView checks for,
 * sliding in and out with the window-down animations.
 */
using Android.App;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.Player;
using MvvmCross.Binding.BindingContext;

namespace Raldalia.Droid.Views.Player
{
	public class MiniPlayerView : BaseFragment<MiniPlayerViewModel>
	{
		public MiniPlayerView() : base(Resource.Layout.miniplayer_view)
		{
		}

		public override bool IsSingleInstance => true;
		/// <summary>
		/// This ID must exist in the host layout for the fragment to be placed.
		/// </summary>
		public override int ContainerId => Resource.Id.miniPlayerContainer;
		public override int? EntryAnimation => Resource.Animation.window_down_in;
		public override int? ExitAnimation => Resource.Animation.window_down_out;
	}
}
