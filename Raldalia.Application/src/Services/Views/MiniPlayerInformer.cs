/*
 * Holds one bindable IsVisible flag; SetProperty raises a change notification only when the stored
 * value differs.
 */
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.Services.Views
{
    public class MiniPlayerInformer : MvxNotifyPropertyChanged, IMiniPlayerInformer
	{ 
		private bool _isVisible;
		public bool IsVisible
		{
			get { return _isVisible; }
			set { SetProperty(ref _isVisible, value); }
		}
	}
}
