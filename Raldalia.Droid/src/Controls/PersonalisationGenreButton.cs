/*
 * A genre button that toggles its own selected state on each click and swaps between the selected
 * and unselected background drawables to match. The text style comes from a large or normal text
 * appearance chosen at construction. Each time text is set, the size is reduced if the longest
 * word is long.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Raldalia.Droid.Controls
{
	public class PersonalisationGenreButton : Button
	{
		public bool IsSelected { get; private set; }
		private bool _isLarge;

		public PersonalisationGenreButton(Context context, bool isLarge, bool isSelected) : base(context)
		{
			_isLarge = isLarge;

			IsSelected = isSelected;
			Background = Android.Support.V4.Content.ContextCompat.GetDrawable(Context, IsSelected ? Resource.Drawable.personalisation_genre_selected : Resource.Drawable.personalisation_genre_unselect);

			Click += OnClick;

			var appearanceRes = isLarge ? Resource.Style.TextView_PersonalisationGenre_Large : Resource.Style.TextView_PersonalisationGenre;

			// Below API 23 only the Context overload of SetTextAppearance exists, so the platform
			// version decides which overload is called.
			if ((int)Android.OS.Build.VERSION.SdkInt < 23)
			{
				SetTextAppearance(context, appearanceRes);
			}
			else
			{
				SetTextAppearance(appearanceRes);
			}
		}

		public override void SetText(Java.Lang.ICharSequence text, TextView.BufferType type)
		{
			base.SetText(text, type);

			AdjustFontSize();
		}

		public void OnClick(object sender, EventArgs e)
		{
			if (IsSelected)
			{
				IsSelected = false;
				Background = Android.Support.V4.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.personalisation_genre_unselect);
			}
			else
			{
				IsSelected = true;
				Background = Android.Support.V4.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.personalisation_genre_selected);
			}
		}

		private void AdjustFontSize()
		{
			// Words are split on slashes and spaces, longest first. Only the longest word can set
			// a size, because shorter words cannot pass a threshold it failed, and words of 7
			// characters or fewer keep the appearance size. Example: in "Electronic/Dance" the
			// longest word, "Electronic", has 10 characters, so the size becomes 13 sp when large
			// or 10 sp otherwise.
			var ordered = Text.Split('/', ' ').OrderByDescending(x => x.Length);

			foreach (var word in ordered)
			{
				if (word.Length > 10)
				{
					SetTextSize(ComplexUnitType.Sp, _isLarge ? 12 : 8);
					break;
				}
				else if (word.Length > 7)
				{
					SetTextSize(ComplexUnitType.Sp, _isLarge ? 13 : 10);
					break;
				}
			}
		}
	}
}
