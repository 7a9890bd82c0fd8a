/*
 * Returns the theme's selectableItemBackground resource id for a command that can execute with the
 * binding parameter, so enabled items show press feedback. A null or disabled command, or an
 * attribute that does not resolve, gives 0.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public sealed class CommandToSelectableBackgroundConverter :
		MvxValueConverter<System.Windows.Input.ICommand, int>
	{
		protected override int Convert(System.Windows.Input.ICommand value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && value.CanExecute(parameter))
			{
				var outValue = new TypedValue();
				if (Android.App.Application.Context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true))
				{
					return outValue.ResourceId;
				}
			}

			return 0;
		}
	}
}
