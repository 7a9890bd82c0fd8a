// Replaces the maker's missing Teltetec.DroidHelpers.Controls.EnhancedTextView and EnhancedEditText.
using Android.Content;
using Android.Util;
using Android.Widget;
using Teltetec.DroidHelpers.Support;

namespace Teltetec.DroidHelpers.Controls
{
    /// <summary>
    /// A text view whose font comes from a font asset: layout attribute <c>font</c> (e.g. "Roboto-Thin.ttf") or <see cref="Font"/>.
    /// </summary>
    public class EnhancedTextView : TextView
    {
        private string _font;

        /// <summary>A view made in code.</summary>
        public EnhancedTextView(Context context) : base(context)
        {
        }

        /// <summary>A view inflated from a layout.</summary>
        public EnhancedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Font = attrs?.GetAttributeValue(null, "font");
        }

        /// <summary>The font asset shown (null keeps the default face).</summary>
        public string Font
        {
            get => _font;
            set
            {
                _font = value;
                if (!string.IsNullOrEmpty(value))
                {
                    SetTypeface(TypefaceCache.Get(value));
                }
            }
        }
    }

    /// <summary>
    /// An edit box whose font comes from a font asset: layout attribute <c>font</c> (e.g. "Roboto-Regular.ttf") or <see cref="Font"/>.
    /// </summary>
    public class EnhancedEditText : EditText
    {
        private string _font;

        /// <summary>A view made in code.</summary>
        public EnhancedEditText(Context context) : base(context)
        {
        }

        /// <summary>A view inflated from a layout.</summary>
        public EnhancedEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Font = attrs?.GetAttributeValue(null, "font");
        }

        /// <summary>The font asset shown (null keeps the default face).</summary>
        public string Font
        {
            get => _font;
            set
            {
                _font = value;
                if (!string.IsNullOrEmpty(value))
                {
                    SetTypeface(TypefaceCache.Get(value));
                }
            }
        }
    }
}
