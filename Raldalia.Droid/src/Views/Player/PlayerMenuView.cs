/*
 * Player menu fragment, hosted as a single instance in playerMenuContainer. It uses the
 * window-down animations and goes on the back stack so that back closes it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.Player;
using MvvmCross.Binding.BindingContext;

namespace Raldalia.Droid.Views.Player
{
	public class PlayerMenuView : BaseFragment<PlayerMenuViewModel>
	{
		public PlayerMenuView() : base(Resource.Layout.player_menu_view)
		{
		}

		public override int ContainerId => Resource.Id.playerMenuContainer;
		public override int? EntryAnimation => Resource.Animation.window_down_in;
		public override int? ExitAnimation => Resource.Animation.window_down_out;
		public override bool AddToBackStack => true;
		public override bool IsSingleInstance => true;
		/// <summary>
		/// Asks the base for the LowProfileWithDim lights-out mode while shown.
		/// </summary>
		public override LightsOutMode UseLightsOutMode => LightsOutMode.LowProfileWithDim;
	}
}
