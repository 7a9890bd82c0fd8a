/*
 * Turns a string into a command. When executed, the command resolves the messenger and publishes a
 * CommandMessage carrying this converter, the string and the binding parameter. The messenger is
 * looked up at execution time, not when the conversion runs.
 */
using System;
using MvvmCross.Platform.Converters;
using Android.Graphics;
using Android.Content;
using MvvmCross.Core.ViewModels;
using Raldalia.Droid.Messages;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class CommandToMessageValueConverter :
		MvxValueConverter<string, System.Windows.Input.ICommand>
	{
		protected override System.Windows.Input.ICommand Convert(string value, Type targetType, object parameter, CultureInfo culture)
		{
			return new MvxCommand(() =>
			{
				var messenger = Mvx.Resolve<IMvxMessenger>();
				var message = new CommandMessage(this, value, parameter);
				messenger.Publish(message);
			});
		}
	}
}
