/*
 * Shows bound text with tappable links. StringUtilities.Linkify returns the display text plus a
 * set of links, and each link becomes a coloured, non-underlined URL span over its character
 * range. LinkMovementMethod lets taps on those spans open them.
 */
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;
using System;
using Android.Text;
using Android.Text.Style;
using MvvmCross.Binding;
using Raldalia.Core.Domain.Strings;
using Teltetec.DroidHelpers.Support;

namespace Raldalia.Droid.Bindings
{
	public class LinkTextBinding
		: MvxAndroidTargetBinding 
	{
		public LinkTextBinding(TextView textView)
			: base(textView)
		{
		}

		public static string BindingName => "LinkText";
		public override Type TargetType => typeof(string);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		protected TextView TargetTextView => Target as TextView;

		protected override void SetValueImpl(object target, object value)
		{
			var textView = TargetTextView;
			
			// A null value is shown as empty text. Each link entry's key is used as the URL, and
			// the first two items of its value are used as the span's start and end.
			var spannable = new SpannableString(StringUtilities.Linkify(value?.ToString() ?? string.Empty, out var links));

			foreach(var link in links)
			{
				// Exclusive-exclusive spans do not grow when text is inserted at either edge.
				spannable.SetSpan(new CustomURLSpan(link.Key, new Color(Android.Support.V4.Content.ContextCompat.GetColor(textView.Context,
					 Resource.Color.PowderBlue))), link.Value[0], link.Value[1], SpanTypes.ExclusiveExclusive);
			}

			textView.SetText(spannable,TextView.BufferType.Normal);
			textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
		}

		private class CustomURLSpan : URLSpan
		{
			private Color _colour;

			public CustomURLSpan(string url, Color colour) 
				: base(url)
			{
				_colour = colour;
			}

			/// <summary>
			/// Keeps the base URL styling, then removes the underline and applies the stored colour
			/// and a cached Roboto typeface.
			/// </summary>
			public override void UpdateDrawState(TextPaint ds)
			{
				base.UpdateDrawState(ds);
				ds.UnderlineText = false;
				ds.Color = _colour;
				ds.SetTypeface(TypefaceCache.Get("Roboto-Regular.ttf"));
			}
		}
	}
}
