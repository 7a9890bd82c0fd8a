// Plain stand-in for Android's Android.Widget views (text, images, layouts, buttons, toasts) and Android.Webkit.WebView (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>Shows text; setting it raises TextChanged and AfterTextChanged.</summary>
    public class TextView : View
    {
        private Java.Lang.ICharSequence _text = new Java.Lang.String(string.Empty);

        /// <summary>A text view made in code.</summary>
        public TextView(Context context) : base(context) { }
        /// <summary>A text view inflated from a layout (android:text, android:hint, android:textSize, android:inputType).</summary>
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        /// <summary>A text view inflated with a default style.</summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            var res = Context.Resources;
            string Attr(string name) => attrs == null ? null : res.Resolve(attrs.GetAttributeValue(AndroidNamespace, name));
            _text = new Java.Lang.String(Attr("text") ?? string.Empty);
            Hint = Attr("hint");
            TextSize = Attr("textSize") is string size ? res.ParseDimension(size) : TextSize;
            InputType = Attr("inputType") is string type && type.Contains("textPassword") ? InputTypes.ClassText | InputTypes.TextVariationPassword : InputType;
            TextColors = new ColorStateList(Attr("textColor") is string color && color.StartsWith("#", StringComparison.Ordinal) ? Resources.ParseColor(color) : Color.Black);
        }

        /// <summary>Wraps a Java peer (none here).</summary>
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The text; setting it goes through SetText.</summary>
        public string Text { get => _text.ToString(); set => SetText(new Java.Lang.String(value ?? string.Empty), BufferType.Normal); }
        /// <summary>The text with any spans.</summary>
        public Java.Lang.ICharSequence TextFormatted => _text;
        /// <summary>The hint shown when empty.</summary>
        public string Hint { get; set; }
        /// <summary>The text colours.</summary>
        public ColorStateList TextColors { get; private set; } = new ColorStateList(Color.Black);
        /// <summary>Text size in pixels.</summary>
        public float TextSize { get; private set; } = 14 * 3f;
        /// <summary>The text style resource last applied.</summary>
        public int TextAppearance { get; private set; }
        /// <summary>How links and selection react to touches.</summary>
        public IMovementMethod MovementMethod { get; set; }
        /// <summary>How the text is shown (e.g. hidden as a password).</summary>
        public ITransformationMethod TransformationMethod { get; set; }
        /// <summary>The kind of input.</summary>
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        /// <summary>Whether focusing shows the keyboard.</summary>
        public bool ShowSoftInputOnFocus { get; set; } = true;
        /// <summary>The font.</summary>
        public Typeface Typeface { get; set; } = Typeface.Default;

        /// <summary>Raised after the text changed.</summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;
        /// <summary>Raised after TextChanged.</summary>
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        /// <summary>Raised for editor (IME) actions; see <see cref="OnEditorAction"/>.</summary>
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Sets the text (plain or spanned) and raises TextChanged and AfterTextChanged.</summary>
        public virtual void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            var old = _text;
            _text = text ?? new Java.Lang.String(string.Empty);
            TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, old.Length(), _text.Length()));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(_text));
            RequestLayout();
        }

        /// <summary>Sets a colour for the text.</summary>
        public void SetTextColor(Color color) => TextColors = new ColorStateList(color);
        /// <summary>Sets the text size in a unit.</summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = unit == ComplexUnitType.Px ? size : size * (unit == ComplexUnitType.Sp ? Resources.DisplayMetrics.ScaledDensity : Resources.DisplayMetrics.Density);
        /// <summary>Applies a text style resource.</summary>
        public void SetTextAppearance(Context context, int resId) => TextAppearance = resId;
        /// <summary>Applies a text style resource.</summary>
        public void SetTextAppearance(int resId) => TextAppearance = resId;
        /// <summary>Sets the font.</summary>
        public void SetTypeface(Typeface typeface) => Typeface = typeface;

        /// <summary>Performs an editor action (what the keyboard's action key does): raises EditorAction; returns whether handled.</summary>
        public bool OnEditorAction(ImeAction actionCode)
        {
            if (EditorAction == null)
            {
                return false;
            }
            var args = new EditorActionEventArgs(true, actionCode, new KeyEvent(KeyEventActions.Down, Keycode.Enter));
            EditorAction(this, args);
            return args.Handled;
        }

        /// <summary>Dispatches a key; unhandled Del on editable text deletes the last character.</summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (base.DispatchKeyEvent(e))
            {
                return true;
            }
            if (this is EditText && e.Action == KeyEventActions.Down && e.KeyCode == Keycode.Del && Text.Length > 0)
            {
                Text = Text.Substring(0, Text.Length - 1);
                return true;
            }
            return false;
        }

        internal override int WrapWidth(int available) => (int)Math.Ceiling((Text.Split('\n').Max(l => l.Length) + 1) * TextSize * 0.55f) + PaddingLeft + PaddingRight;

        internal override int WrapHeight(int width)
        {
            int perLine = Math.Max(1, (int)(width / Math.Max(1f, TextSize * 0.55f)));
            int lines = Math.Max(1, Text.Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine)));
            return (int)(lines * TextSize * 1.2f) + PaddingTop + PaddingBottom;
        }

        /// <summary>Kinds of text buffers.</summary>
        public enum BufferType
        {
            Normal, Spannable, Editable
        }

        /// <summary>Editor action data.</summary>
        public class EditorActionEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            /// <summary>The action.</summary>
            public ImeAction ActionId { get; }
            /// <summary>The key event, if from a key.</summary>
            public KeyEvent Event { get; }
            /// <summary>Whether the handler consumed it.</summary>
            public bool Handled { get; set; }
        }
    }

    /// <summary>Editable text.</summary>
    public class EditText : TextView
    {
        /// <summary>Made in code.</summary>
        public EditText(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { FocusableInTouchMode = true; }
        /// <summary>The selection.</summary>
        public int SelectionStart { get; private set; }
        /// <summary>The selection.</summary>
        public int SelectionEnd { get; private set; }
        /// <summary>Selects a range.</summary>
        public void SetSelection(int start, int stop) { SelectionStart = Math.Clamp(start, 0, Text.Length); SelectionEnd = Math.Clamp(stop, 0, Text.Length); }
        /// <summary>Moves the cursor.</summary>
        public void SetSelection(int index) => SetSelection(index, index);
    }

    /// <summary>A push button.</summary>
    public class Button : TextView
    {
        /// <summary>Made in code.</summary>
        public Button(Context context) : base(context) { Clickable = true; }
        /// <summary>Inflated from a layout.</summary>
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    /// <summary>A two-state button; clicking toggles Checked.</summary>
    public class CompoundButton : Button
    {
        private bool _checked;
        /// <summary>Made in code.</summary>
        public CompoundButton(Context context) : base(context) { }
        /// <summary>Inflated from a layout (android:checked).</summary>
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { _checked = attrs?.GetAttributeValue(AndroidNamespace, "checked") == "true"; }

        /// <summary>The state; changing it raises CheckedChange.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        /// <summary>Raised when Checked changes.</summary>
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>Toggles, then clicks.</summary>
        public override bool PerformClick()
        {
            if (Enabled)
            {
                Checked = !Checked;
            }
            return base.PerformClick() || Enabled;
        }

        /// <summary>Checked-change data.</summary>
        public class CheckedChangeEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            /// <summary>The new state.</summary>
            public bool IsChecked { get; }
        }
    }

    /// <summary>A check box.</summary>
    public class CheckBox : CompoundButton
    {
        /// <summary>Inflated from a layout.</summary>
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>An on/off switch.</summary>
    public class Switch : CompoundButton
    {
        /// <summary>Inflated from a layout.</summary>
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Shows a drawable.</summary>
    public class ImageView : View
    {
        /// <summary>Made in code.</summary>
        public ImageView(Context context) : base(context) { }
        /// <summary>Inflated from a layout (android:src).</summary>
        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        /// <summary>Inflated with a default style.</summary>
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (attrs?.GetAttributeValue(AndroidNamespace, "src") is string src)
            {
                Drawable = src.StartsWith("#", StringComparison.Ordinal) ? new ColorDrawable(Resources.ParseColor(src)) : Resources.GetDrawable(LayoutInflater.ResourceIdOf(src));
            }
        }
        /// <summary>Wraps a Java peer (none here).</summary>
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The drawable shown.</summary>
        public Drawable Drawable { get; private set; }
        /// <summary>Shows a drawable resource (0 clears).</summary>
        public virtual void SetImageResource(int resId) => Drawable = resId == 0 ? null : Resources.GetDrawable(resId);
        /// <summary>Shows a drawable.</summary>
        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        /// <summary>Shows a bitmap.</summary>
        public virtual void SetImageBitmap(Bitmap bitmap) => Drawable = bitmap == null ? null : new BitmapDrawable(bitmap);
    }

    /// <summary>Stacks children on top of each other.</summary>
    public class FrameLayout : ViewGroup
    {
        /// <summary>Made in code.</summary>
        public FrameLayout(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>Inflated with a default style.</summary>
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>Wraps a Java peer (none here).</summary>
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Layout parameters of a frame child.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            /// <summary>Parameters of a size.</summary>
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        /// <inheritdoc/>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
    }

    /// <summary>A frame whose content scrolls vertically.</summary>
    public class ScrollView : FrameLayout
    {
        /// <summary>Inflated from a layout.</summary>
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A progress indicator.</summary>
    public class ProgressBar : View
    {
        /// <summary>Inflated from a layout.</summary>
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>Progress value.</summary>
        public int Progress { get; set; }
    }

    /// <summary>Orientation of a linear layout.</summary>
    public enum Orientation
    {
        Horizontal = 0, Vertical = 1
    }

    /// <summary>Stacks children in a row or column (android:orientation).</summary>
    public class LinearLayout : ViewGroup
    {
        /// <summary>Made in code.</summary>
        public LinearLayout(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = attrs?.GetAttributeValue(AndroidNamespace, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        /// <summary>Row or column.</summary>
        public Orientation Orientation { get; set; }
        internal override int StackOrientation => (int)Orientation;

        /// <summary>Layout parameters of a linear child.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            /// <summary>Parameters of a size.</summary>
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>Parameters of a size and weight.</summary>
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            /// <summary>Share of the extra space.</summary>
            public float Weight { get; set; }
        }

        /// <inheritdoc/>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Vertical ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
    }

    /// <summary>Positions children relative to each other (here: on top of each other).</summary>
    public class RelativeLayout : ViewGroup
    {
        /// <summary>Made in code.</summary>
        public RelativeLayout(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A drop-down list (declared only).</summary>
    public class Spinner : FrameLayout
    {
        /// <summary>Inflated from a layout.</summary>
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Computes scrolling positions; scrolls complete at once.</summary>
    public class OverScroller : Java.Lang.Object
    {
        private int _finalX, _finalY;
        /// <summary>A scroller.</summary>
        public OverScroller(Context context, Android.Views.Animations.IInterpolator interpolator) { }
        /// <summary>Current position.</summary>
        public int CurrX { get; private set; }
        /// <summary>Current position.</summary>
        public int CurrY { get; private set; }
        /// <summary>Whether the scroll is over.</summary>
        public bool IsFinished { get; private set; } = true;
        /// <summary>Starts a scroll.</summary>
        public void StartScroll(int startX, int startY, int dx, int dy) => StartScroll(startX, startY, dx, dy, 250);
        /// <summary>Starts a scroll of a duration.</summary>
        public void StartScroll(int startX, int startY, int dx, int dy, int duration) { CurrX = startX; CurrY = startY; _finalX = startX + dx; _finalY = startY + dy; IsFinished = false; }
        /// <summary>Advances the scroll (to its end here); true while it moved.</summary>
        public bool ComputeScrollOffset()
        {
            if (IsFinished)
            {
                return false;
            }
            CurrX = _finalX;
            CurrY = _finalY;
            IsFinished = true;
            return true;
        }
        /// <summary>Stops the scroll.</summary>
        public void ForceFinished(bool finished) => IsFinished = finished;
    }

    /// <summary>Toast lengths.</summary>
    public enum ToastLength
    {
        Short = 0, Long = 1
    }

    /// <summary>A short message; shown messages go to AndroidHost.Toasts for the host to read.</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;
        private Toast(string text) { _text = text; }
        /// <summary>Makes a toast.</summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>Makes a toast from a string resource.</summary>
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        /// <summary>Shows it (adds it to AndroidHost.Toasts).</summary>
        public void Show() { lock (Android.App.AndroidHost.Toasts) { Android.App.AndroidHost.Toasts.Add(_text); } }
    }
}

namespace Android.Webkit
{
    /// <summary>
    /// Shows web content. An address on this machine (loopback http/https) is loaded off the UI thread, following
    /// redirects (one to another scheme, e.g. an app's own address, ends there with no page); addresses elsewhere are
    /// not fetched. The page shows as child views: its text as text views, a form's inputs as edit texts and its
    /// buttons as buttons, each input and button with an id named by its name attribute (a button without one:
    /// "submit"); a button sends the form (its hidden and typed values, and its own name and value).
    /// </summary>
    public class WebView : Android.Widget.FrameLayout
    {
        private static readonly HttpClient _http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false });
        private readonly Android.OS.Handler _ui = new Android.OS.Handler();
        private int _loads;

        /// <summary>Made in code.</summary>
        public WebView(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>The loaded data (the page's HTML for a loaded address).</summary>
        public string Data { get; private set; }
        /// <summary>The loaded URL (after redirects, once loaded).</summary>
        public string Url { get; private set; }
        /// <summary>Loads content from a string and shows it as it does a page.</summary>
        public void LoadData(string data, string mimeType, string encoding) { Data = data; Url = "data:" + mimeType; Show(data); }
        /// <summary>Loads a URL.</summary>
        public void LoadUrl(string url) { Url = url; Data = null; Navigate(HttpMethod.Get, url, null); }

        private void Navigate(HttpMethod method, string url, string form)
        {
            int load = ++_loads;
            Task.Run(async () =>
            {
                for (int hops = 0; hops < 10 && Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsLoopback && uri.Scheme.StartsWith("http", StringComparison.Ordinal); hops++)
                {
                    using var request = new HttpRequestMessage(method, uri) { Content = form == null ? null : new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded") };
                    using var response = await _http.SendAsync(request);
                    if ((int)response.StatusCode / 100 != 3 || response.Headers.Location == null)
                    {
                        return (url, await response.Content.ReadAsStringAsync());
                    }
                    (url, method, form) = (new Uri(uri, response.Headers.Location).AbsoluteUri, HttpMethod.Get, null);
                }
                return (url, (string)null);
            }).ContinueWith(t => _ui.Post(() =>
            {
                if (load == _loads)
                {
                    (Url, Data) = t.IsFaulted ? (url, "<p>Webpage not available</p>") : t.Result;
                    Show(Data);
                }
            }));
        }

        private void Show(string page)
        {
            RemoveAllViews();
            var fields = new List<(string Name, Func<string> Value)>();
            string action = Url, method = "get", skip = null;
            Android.Widget.Button button = null;
            string Attr(string attrs, string name) => Regex.Match(attrs, @"\b" + name + @"\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase) is var m && m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
            foreach (Match token in Regex.Matches(page ?? string.Empty, @"<(?<tag>/?\w+)(?<attrs>[^>]*)>|(?<text>[^<]+)"))
            {
                string tag = token.Groups["tag"].Value.ToLowerInvariant(), attrs = token.Groups["attrs"].Value, text = WebUtility.HtmlDecode(token.Groups["text"].Value).Trim();
                if (skip != null)
                {
                    skip = tag == "/" + skip ? null : skip;
                }
                else if (tag == "title" || tag == "script" || tag == "style")
                {
                    skip = tag;
                }
                else if (tag == "form")
                {
                    (action, method) = (Attr(attrs, "action") is string to ? new Uri(new Uri(Url), to).AbsoluteUri : Url, Attr(attrs, "method") ?? "get");
                }
                else if (tag == "input" && Attr(attrs, "type")?.ToLowerInvariant() == "hidden")
                {
                    string value = Attr(attrs, "value") ?? string.Empty;
                    fields.Add((Attr(attrs, "name"), () => value));
                }
                else if (tag == "input")
                {
                    var input = new Android.Widget.EditText(Context) { Text = Attr(attrs, "value") ?? string.Empty, Id = ResourceTable.GetId("Id", Attr(attrs, "name") ?? "input", true) };
                    input.InputType = Attr(attrs, "type")?.ToLowerInvariant() == "password" ? InputTypes.ClassText | InputTypes.TextVariationPassword : InputTypes.ClassText;
                    fields.Add((Attr(attrs, "name"), () => input.Text));
                    AddView(input);
                }
                else if (tag == "button")
                {
                    string name = Attr(attrs, "name"), value = Attr(attrs, "value") ?? string.Empty;
                    button = new Android.Widget.Button(Context) { Id = ResourceTable.GetId("Id", name ?? "submit", true) };
                    button.Click += (sender, e) => Submit(method, action, fields, name, value);
                    AddView(button);
                }
                else if (tag == "/button")
                {
                    button = null;
                }
                else if (text.Length > 0 && button != null)
                {
                    button.Text = (button.Text + " " + text).Trim();
                }
                else if (text.Length > 0)
                {
                    AddView(new Android.Widget.TextView(Context) { Text = text });
                }
            }
        }

        private void Submit(string method, string action, List<(string Name, Func<string> Value)> fields, string name, string value)
        {
            var pairs = fields.Where(f => f.Name != null).Select(f => (f.Name, Value: f.Value())).Concat(name == null ? Enumerable.Empty<(string, string)>() : new[] { (name, value) });
            string form = string.Join("&", pairs.Select(p => Uri.EscapeDataString(p.Item1) + "=" + Uri.EscapeDataString(p.Item2 ?? string.Empty)));
            if (method.Equals("post", StringComparison.OrdinalIgnoreCase))
            {
                Navigate(HttpMethod.Post, action, form);
            }
            else
            {
                Navigate(HttpMethod.Get, action.Split('?')[0] + "?" + form, null);
            }
        }
    }
}
