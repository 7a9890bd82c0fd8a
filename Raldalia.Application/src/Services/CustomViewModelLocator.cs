/*
 * Extends the default MvvmCross locator so every request for MiniPlayerViewModel returns one
 * shared instance, built by the IoC container on first request; other view models load normally.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Raldalia.Application.ViewModels.Player;

namespace Raldalia.Application.Services
{
	public class CustomViewModelLocator : MvxDefaultViewModelLocator
	{ 
		private MiniPlayerViewModel _miniplayer;
	
		public override IMvxViewModel Load( Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
		{
			if (viewModelType == typeof(MiniPlayerViewModel))				
				return _miniplayer ?? (_miniplayer = Mvx.IocConstruct<MiniPlayerViewModel>());
			
			return base.Load(viewModelType, parameterValues, savedState);
		}
	}
}
