using System;
using MvvmCross.Core.ViewModels;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
	/// <summary>
	/// Describes the basic, non-volatile properties of a audio device.
	/// </summary>
	public abstract class AudioDeviceBase : MvxNotifyPropertyChanged, IEquatable<AudioDeviceBase>
	{
		private string _displayName;
		private AudioDeviceImage _displayImage;
		private bool _isSelected;

		/// <summary>
		/// The party's name - unique
		/// </summary>
		public string Name { get; protected set; }
		
		public string DisplayName
		{
			get { return _displayName; }
			set { SetProperty(ref _displayName, value); }
		}
		
		public AudioDeviceImage DisplayImage
		{
			get { return _displayImage; }
			set { SetProperty(ref _displayImage, value); }
		}

		/// <summary>
		/// Whether this AudioDevice has been selected by the user - for use on a party selection screen
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		/// <summary>
		/// Base equality compares Name, while AudioDevice compares Id, so which one is used depends
		/// on the static type of the reference.
		/// </summary>
		public bool Equals(AudioDeviceBase other) => Name == other?.Name;
	}
}
