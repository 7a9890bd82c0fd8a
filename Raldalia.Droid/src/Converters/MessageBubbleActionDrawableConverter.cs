/*
 * Returns a bubble drawable for an FtuActionType: Secondary gets the dismiss bubble and every
 * other value gets the next bubble.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content.Res;
using Raldalia.Core.Domain.Ftu.Model;
using MvvmCross.Platform.Converters;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	/// <summary>
	/// Skip actions get a dismiss bubble; all other actions get a next bubble.
	/// </summary>
	public class MessageBubbleActionDrawableConverter :
		MvxValueConverter<FtuActionType, Drawable>
	{
		protected override Drawable Convert(FtuActionType value, Type targetType, object parameter, CultureInfo culture)
		{
			// Resources come from the application context, not from a view. The null theme passed
			// to GetDrawable leaves theme attributes in the drawable unresolved.
			Resources resources = Android.App.Application.Context.Resources;

			if (FtuActionType.Secondary == value)
			{
				return ResourcesCompat.GetDrawable(resources, Resource.Drawable.ftu_bubble_dismiss, null);
			}
			else
			{
				return ResourcesCompat.GetDrawable(resources, Resource.Drawable.ftu_bubble_next, null);
			}
		}
    }
}
