/*
 * Dims a control to alpha 0.1 when its bound command cannot execute with the binding parameter. A
 * null command or one that can execute gives full alpha, 1.0.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.Content;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;
using Android.Graphics.Drawables;
using Raldalia.Core.Domain.Ftu.Model;
using Object = Java.Lang.Object;

namespace Raldalia.Droid.Converters
{
	public sealed class CommandCanExecuteToAlphaConverter :
		MvxValueConverter<System.Windows.Input.ICommand, float>
	{
		protected override float Convert(System.Windows.Input.ICommand value, Type targetType, object parameter, CultureInfo culture)
		{
			return (value != null) ? (value.CanExecute(parameter) ? 1.0f : 0.1f) : 1.0f;
		}
	}
}
