// Plain stand-in for Android's Android.Text (spans, text layout, input types, text events) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Text
{
    /// <summary>Text that can carry spans.</summary>
    public interface ISpannable : Java.Lang.ICharSequence
    {
        /// <summary>Attaches a span to a range.</summary>
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    /// <summary>Immutable text with mutable spans.</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string _text;
        private readonly List<(Java.Lang.Object What, int Start, int End)> _spans = new List<(Java.Lang.Object, int, int)>();

        /// <summary>Text without spans.</summary>
        public SpannableString(string text) { _text = text ?? string.Empty; }
        /// <summary>The spans with their ranges.</summary>
        public IReadOnlyList<(Java.Lang.Object What, int Start, int End)> Spans => _spans;
        /// <inheritdoc/>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
            {
                throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");
            }
            _spans.Add((what, start, end));
        }
        /// <inheritdoc/>
        public int Length() => _text.Length;
        /// <inheritdoc/>
        public char CharAt(int index) => _text[index];
        /// <inheritdoc/>
        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _text.GetEnumerator();
        /// <inheritdoc/>
        public override string ToString() => _text;
    }

    /// <summary>How spans grow with inserted text.</summary>
    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    /// <summary>Paint for text.</summary>
    public class TextPaint : Paint
    {
        /// <summary>A text paint.</summary>
        public TextPaint() { }
        /// <summary>A text paint with flags.</summary>
        public TextPaint(PaintFlags flags) : base(flags) { }
        /// <summary>Whether text is underlined.</summary>
        public bool UnderlineText { get; set; }
        /// <summary>Text size in pixels.</summary>
        public float TextSize { get; set; } = 12f;
        /// <summary>Width of a text (average glyph width 0.55 em).</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;
    }

    /// <summary>Laid-out text.</summary>
    public abstract class Layout : Java.Lang.Object
    {
        /// <summary>Line texts.</summary>
        protected readonly List<string> Lines = new List<string>();
        /// <summary>The paint.</summary>
        protected TextPaint Paint;
        /// <summary>Height of a line.</summary>
        protected float LineHeight;

        /// <summary>Number of lines.</summary>
        public int LineCount => Lines.Count;
        /// <summary>Width of a line (0 past the last line).</summary>
        public float GetLineWidth(int line) => line >= 0 && line < Lines.Count ? Paint.MeasureText(Lines[line]) : 0;
        /// <summary>Bottom of a line (the text's bottom past the last line).</summary>
        public int GetLineBottom(int line) => (int)Math.Ceiling(Math.Min(line + 1, Lines.Count) * LineHeight);
        /// <summary>Draws the text (not rendered to pixels here).</summary>
        public void Draw(Canvas canvas) { }

        /// <summary>Horizontal alignments.</summary>
        public enum Alignment
        {
            AlignNormal, AlignOpposite, AlignCenter
        }
    }

    /// <summary>Text wrapped to a width.</summary>
    public class StaticLayout : Layout
    {
        /// <summary>Wraps text to a width (glyphs 0.55 em wide, lines spacingMult x 1.2 em + spacingAdd high).</summary>
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd, bool includePad)
        {
            Paint = paint;
            LineHeight = paint.TextSize * 1.2f * spacingMult + spacingAdd;
            int perLine = Math.Max(1, (int)(width / Math.Max(1f, paint.TextSize * 0.55f)));
            foreach (var paragraph in (source ?? string.Empty).Split('\n'))
            {
                for (int i = 0; i == 0 || i < paragraph.Length; i += perLine)
                {
                    Lines.Add(paragraph.Substring(i, Math.Min(perLine, paragraph.Length - i)));
                }
            }
        }
    }

    /// <summary>Input type flags of editable text.</summary>
    [Flags]
    public enum InputTypes
    {
        ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80,
        TextFlagNoSuggestions = 0x80000
    }

    /// <summary>Text-changed data (Text's ToString() is the new text).</summary>
    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>Creates the data.</summary>
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        /// <summary>The new text.</summary>
        public IEnumerable<char> Text { get; }
        /// <summary>Where the change starts.</summary>
        public int Start { get; }
        /// <summary>Length replaced.</summary>
        public int BeforeCount { get; }
        /// <summary>Length inserted.</summary>
        public int AfterCount { get; }
    }

    /// <summary>After-text-changed data.</summary>
    public class AfterTextChangedEventArgs : EventArgs
    {
        /// <summary>Creates the data.</summary>
        public AfterTextChangedEventArgs(Java.Lang.ICharSequence editable) { Editable = editable; }
        /// <summary>The new text.</summary>
        public Java.Lang.ICharSequence Editable { get; }
    }
}

namespace Android.Text.Method
{
    /// <summary>How a text view reacts to movement keys and touches.</summary>
    public interface IMovementMethod : Android.Runtime.IJavaObject { }
    /// <summary>How a text view shows its text.</summary>
    public interface ITransformationMethod : Android.Runtime.IJavaObject { }

    /// <summary>Makes link spans clickable.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        /// <summary>The shared instance.</summary>
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    /// <summary>Shows text as dots.</summary>
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        /// <summary>The shared instance.</summary>
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Text.Style
{
    /// <summary>A link span; clicking opens its URL with an ACTION_VIEW intent.</summary>
    public class URLSpan : Java.Lang.Object
    {
        /// <summary>A link to a URL.</summary>
        public URLSpan(string url) { URL = url; }
        /// <summary>The URL.</summary>
        public string URL { get; }
        /// <summary>Styles the link text: underlined.</summary>
        public virtual void UpdateDrawState(TextPaint ds) => ds.UnderlineText = true;
        /// <summary>Opens the URL.</summary>
        public virtual void OnClick(View widget) => widget.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL)));
    }

    /// <summary>Applies a text style resource to a range.</summary>
    public class TextAppearanceSpan : Java.Lang.Object
    {
        /// <summary>A span of a style.</summary>
        public TextAppearanceSpan(Context context, int appearance) { Appearance = appearance; }
        /// <summary>The style resource.</summary>
        public int Appearance { get; }
    }
}
