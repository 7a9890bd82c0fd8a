// Plain stand-in for Android's Android.Graphics and Android.Graphics.Drawables (pixel bitmaps, a software canvas, colours) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Graphics
{
    /// <summary>An ARGB colour (a struct converting to its int value, as in Xamarin).</summary>
    public struct Color
    {
        private int _argb;

        /// <summary>A colour from its packed ARGB value.</summary>
        public Color(int argb) { _argb = argb; }
        /// <summary>An opaque colour from components.</summary>
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        /// <summary>A colour from components.</summary>
        public Color(int r, int g, int b, int a) { _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }

        /// <summary>Alpha.</summary>
        public byte A { get => (byte)(_argb >> 24); set => _argb = (_argb & 0x00ffffff) | value << 24; }
        /// <summary>Red.</summary>
        public byte R => (byte)(_argb >> 16);
        /// <summary>Green.</summary>
        public byte G => (byte)(_argb >> 8);
        /// <summary>Blue.</summary>
        public byte B => (byte)_argb;
        /// <summary>The packed ARGB value.</summary>
        public int ToArgb() => _argb;

        /// <summary>Opaque white.</summary>
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        /// <summary>Opaque black.</summary>
        public static Color Black => new Color(unchecked((int)0xFF000000));
        /// <summary>Fully transparent.</summary>
        public static Color Transparent => new Color(0);

        /// <summary>The packed ARGB value.</summary>
        public static implicit operator int(Color color) => color._argb;
        /// <summary>A colour from a packed ARGB value.</summary>
        public static explicit operator Color(int argb) => new Color(argb);

        /// <summary>Converts to hue (0-360), saturation and value (0-1).</summary>
        public static void ColorToHSV(Color color, float[] hsv)
        {
            float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f;
            float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
            float h = d == 0 ? 0 : max == r ? 60 * (((g - b) / d) % 6) : max == g ? 60 * ((b - r) / d + 2) : 60 * ((r - g) / d + 4);
            hsv[0] = h < 0 ? h + 360 : h;
            hsv[1] = max == 0 ? 0 : d / max;
            hsv[2] = max;
        }

        /// <summary>Converts hue, saturation and value to an opaque colour.</summary>
        public static Color HSVToColor(float[] hsv)
        {
            float h = ((hsv[0] % 360) + 360) % 360, s = hsv[1], v = hsv[2];
            float c = v * s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = v - c;
            int sector = (int)(h / 60);
            float r = sector == 0 || sector == 5 ? c : sector == 1 || sector == 4 ? x : 0;
            float g = sector == 1 || sector == 2 ? c : sector == 0 || sector == 3 ? x : 0;
            float b = sector == 3 || sector == 4 ? c : sector == 2 || sector == 5 ? x : 0;
            return new Color((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }

        /// <inheritdoc/>
        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    /// <summary>A bitmap of ARGB pixels.</summary>
    public class Bitmap : Java.Lang.Object
    {
        /// <summary>A transparent bitmap.</summary>
        internal Bitmap(int width, int height) { Width = width; Height = height; Pixels = new int[Math.Max(0, width * height)]; }

        /// <summary>Width in pixels.</summary>
        public int Width { get; }
        /// <summary>Height in pixels.</summary>
        public int Height { get; }
        /// <summary>The pixels, row by row.</summary>
        public int[] Pixels { get; private set; }
        /// <summary>Whether Recycle was called.</summary>
        public bool IsRecycled { get; private set; }

        /// <summary>Creates a transparent bitmap.</summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);
        /// <summary>A copy of the bitmap.</summary>
        public Bitmap Copy(Config config, bool isMutable) { var copy = new Bitmap(Width, Height); Array.Copy(Pixels, copy.Pixels, Pixels.Length); return copy; }
        /// <summary>Frees the pixels.</summary>
        public void Recycle() { IsRecycled = true; Pixels = new int[0]; }

        /// <summary>Pixel formats.</summary>
        public enum Config
        {
            Argb8888
        }
    }

    /// <summary>Makes bitmaps from encoded pictures: a blank bitmap of the picture's size (PNG, GIF or JPEG), null when the data is no picture.</summary>
    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>Decodes <paramref name="length"/> bytes of <paramref name="data"/> from <paramref name="offset"/>.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            data = new ArraySegment<byte>(data, offset, length).ToArray();
            int ReadBigEndian(int at) => data[at] << 8 | data[at + 1];
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return new Bitmap(ReadBigEndian(16) << 16 | ReadBigEndian(18), ReadBigEndian(20) << 16 | ReadBigEndian(22));
            }

            if (data.Length >= 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                return new Bitmap(data[6] | data[7] << 8, data[8] | data[9] << 8);
            }

            // JPEG: walk the segments to the frame header (SOF0..SOF15 but DHT, JPG and DAC).
            for (int at = 2; data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8 && at + 9 < data.Length; at += 2 + ReadBigEndian(at + 2))
            {
                if (data[at] != 0xFF)
                {
                    break;
                }

                int marker = data[at + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return new Bitmap(ReadBigEndian(at + 7), ReadBigEndian(at + 5));
                }
            }

            return null;
        }
    }

    /// <summary>Draws onto a bitmap (when it has one; drawing without a bitmap, as the host's view pass does, leaves no pixels).</summary>
    public class Canvas : Java.Lang.Object
    {
        private readonly Stack<(float X, float Y, Path Clip)> _saved = new Stack<(float, float, Path)>();
        private Bitmap _bitmap;
        private float _dx, _dy;
        private Path _clip;

        /// <summary>A canvas of the given size with no bitmap.</summary>
        public Canvas(int width, int height) { Width = width; Height = height; }
        /// <summary>A canvas drawing into a bitmap.</summary>
        public Canvas(Bitmap bitmap) { SetBitmap(bitmap); }

        /// <summary>Width in pixels.</summary>
        public int Width { get; private set; }
        /// <summary>Height in pixels.</summary>
        public int Height { get; private set; }
        internal bool HasBitmap => _bitmap != null;

        /// <summary>Sets the target bitmap (null detaches).</summary>
        public void SetBitmap(Bitmap bitmap) { _bitmap = bitmap; Width = bitmap?.Width ?? Width; Height = bitmap?.Height ?? Height; }
        /// <summary>Saves the translation and clip.</summary>
        public int Save(SaveFlags flags) { _saved.Push((_dx, _dy, _clip)); return _saved.Count; }
        /// <summary>Restores the last saved translation and clip.</summary>
        public void Restore() { (_dx, _dy, _clip) = _saved.Pop(); }
        /// <summary>Moves the origin.</summary>
        public void Translate(float dx, float dy) { _dx += dx; _dy += dy; }
        /// <summary>Limits drawing to the inside of a path.</summary>
        public bool ClipPath(Path path) { _clip = path.Offset(_dx, _dy); return true; }

        /// <summary>Fills the canvas with a colour using a blend mode.</summary>
        public void DrawColor(Color color, PorterDuff.Mode mode) => Fill((x, y) => true, color, mode);
        /// <summary>Fills or strokes a rectangle.</summary>
        public void DrawRect(Rect r, Paint paint) =>
            Fill((x, y) => paint.IsStroke ? Near(x, r.Left, y, r.Top, r.Bottom, paint) || Near(x, r.Right, y, r.Top, r.Bottom, paint) || Near(y, r.Top, x, r.Left, r.Right, paint) || Near(y, r.Bottom, x, r.Left, r.Right, paint)
                                           : x >= r.Left && x < r.Right && y >= r.Top && y < r.Bottom, paint.Color, PorterDuff.Mode.SrcOver);
        /// <summary>Fills or strokes a circle.</summary>
        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            float half = Math.Max(0.5f, paint.StrokeWidth / 2);
            Fill((x, y) =>
            {
                double d = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
                return paint.IsStroke ? Math.Abs(d - radius) <= half : d <= radius;
            }, paint.Color, PorterDuff.Mode.SrcOver);
        }

        /// <summary>Draws a line of the paint's stroke width.</summary>
        public void DrawLine(float x0, float y0, float x1, float y1, Paint paint)
        {
            float half = Math.Max(0.5f, paint.StrokeWidth / 2), len2 = (x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0);
            Fill((x, y) =>
            {
                float t = len2 == 0 ? 0 : Math.Clamp(((x - x0) * (x1 - x0) + (y - y0) * (y1 - y0)) / len2, 0, 1);
                float px = x0 + t * (x1 - x0) - x, py = y0 + t * (y1 - y0) - y;
                return px * px + py * py <= half * half;
            }, paint.Color, PorterDuff.Mode.SrcOver);
        }

        /// <summary>Draws a bitmap with its top-left corner at a point.</summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) =>
            DrawBitmap(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height), new Rect((int)left, (int)top, (int)left + bitmap.Width, (int)top + bitmap.Height), paint);

        /// <summary>Draws part of a bitmap scaled into a rectangle (nearest pixel), through the paint's colour filter.</summary>
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            if (_bitmap == null || dst.Width() <= 0 || dst.Height() <= 0)
            {
                return;
            }
            for (int y = Math.Max(0, dst.Top + (int)_dy); y < Math.Min(Height, dst.Bottom + (int)_dy); y++)
            {
                for (int x = Math.Max(0, dst.Left + (int)_dx); x < Math.Min(Width, dst.Right + (int)_dx); x++)
                {
                    int sx = src.Left + (x - dst.Left - (int)_dx) * src.Width() / dst.Width(), sy = src.Top + (y - dst.Top - (int)_dy) * src.Height() / dst.Height();
                    if (sx >= 0 && sy >= 0 && sx < bitmap.Width && sy < bitmap.Height && (_clip == null || _clip.Contains(x, y)))
                    {
                        var color = new Color(bitmap.Pixels[sy * bitmap.Width + sx]);
                        _bitmap.Pixels[y * Width + x] = Blend(paint?.ColorFilter?.Apply(color) ?? color, new Color(_bitmap.Pixels[y * Width + x]), PorterDuff.Mode.SrcOver);
                    }
                }
            }
        }

        private static bool Near(float a, float line, float b, float from, float to, Paint paint) => Math.Abs(a - line) <= Math.Max(0.5f, paint.StrokeWidth / 2) && b >= from && b <= to;

        private void Fill(Func<float, float, bool> inside, Color color, PorterDuff.Mode mode)
        {
            if (_bitmap == null)
            {
                return;
            }
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (inside(x - _dx + 0.5f, y - _dy + 0.5f) && (_clip == null || _clip.Contains(x, y)))
                    {
                        _bitmap.Pixels[y * Width + x] = Blend(color, new Color(_bitmap.Pixels[y * Width + x]), mode);
                    }
                }
            }
        }

        private static int Blend(Color src, Color dst, PorterDuff.Mode mode)
        {
            if (mode == PorterDuff.Mode.Darken)
            {
                float sa = src.A / 255f, da = dst.A / 255f, ra = sa + da - sa * da;
                Func<byte, byte, int> dark = (s, d) => ra == 0 ? 0 : (int)Math.Round((s * sa * (1 - da) + d * da * (1 - sa) + Math.Min(s * sa, d * da)) / ra);
                return new Color(dark(src.R, dst.R), dark(src.G, dst.G), dark(src.B, dst.B), (int)Math.Round(ra * 255));
            }
            float a = src.A / 255f;
            Func<byte, byte, int> mix = (s, d) => (int)Math.Round(s * a + d * (1 - a));
            return new Color(mix(src.R, dst.R), mix(src.G, dst.G), mix(src.B, dst.B), (int)Math.Round(src.A + dst.A * (1 - a)));
        }
    }

    /// <summary>Canvas save flags.</summary>
    [Flags]
    public enum SaveFlags
    {
        Matrix = 1
    }

    /// <summary>Blend modes.</summary>
    public static class PorterDuff
    {
        /// <summary>The modes used.</summary>
        public enum Mode
        {
            SrcOver, Darken
        }
    }

    /// <summary>Paint flags.</summary>
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1, FilterBitmap = 2
    }

    /// <summary>How to draw: colour, style, stroke, effects.</summary>
    public class Paint : Java.Lang.Object
    {
        /// <summary>A default paint (opaque black fill).</summary>
        public Paint() { }
        /// <summary>A paint with flags.</summary>
        public Paint(PaintFlags flags) { Flags = flags; }

        /// <summary>The flags.</summary>
        public PaintFlags Flags { get; set; }
        /// <summary>The colour.</summary>
        public Color Color { get; set; } = Color.Black;
        /// <summary>Anti-aliasing.</summary>
        public bool AntiAlias { get => Flags.HasFlag(PaintFlags.AntiAlias); set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
        /// <summary>Stroke width in pixels.</summary>
        public float StrokeWidth { get; set; }
        /// <summary>Whether shapes are outlined rather than filled.</summary>
        public bool IsStroke { get; private set; }
        /// <summary>The path effect.</summary>
        public PathEffect PathEffect { get; private set; }
        /// <summary>The colour filter.</summary>
        public ColorFilter ColorFilter { get; private set; }
        /// <summary>The text typeface.</summary>
        public Typeface Typeface { get; private set; }

        /// <summary>Sets fill or stroke.</summary>
        public void SetStyle(Style style) => IsStroke = style != Style.Fill;
        /// <summary>Sets the path effect; returns it.</summary>
        public PathEffect SetPathEffect(PathEffect effect) => PathEffect = effect;
        /// <summary>Sets the colour filter; returns it.</summary>
        public ColorFilter SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        /// <summary>Sets the typeface; returns it.</summary>
        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        /// <summary>Paint styles.</summary>
        public enum Style
        {
            Fill, Stroke, FillAndStroke
        }
    }

    /// <summary>A path of circles (the only shape used).</summary>
    public class Path : Java.Lang.Object
    {
        private readonly List<(float X, float Y, float R)> _circles = new List<(float, float, float)>();

        /// <summary>Adds a circle.</summary>
        public void AddCircle(float x, float y, float radius, Direction dir) => _circles.Add((x, y, radius));
        internal bool Contains(float x, float y) => _circles.Any(c => (x - c.X) * (x - c.X) + (y - c.Y) * (y - c.Y) <= c.R * c.R);
        internal Path Offset(float dx, float dy) { var p = new Path(); p._circles.AddRange(_circles.Select(c => (c.X + dx, c.Y + dy, c.R))); return p; }

        /// <summary>Winding directions.</summary>
        public enum Direction
        {
            Cw, Ccw
        }
    }

    /// <summary>An integer point.</summary>
    public class Point : Java.Lang.Object
    {
        /// <summary>The origin.</summary>
        public Point() { }
        /// <summary>A point.</summary>
        public Point(int x, int y) { X = x; Y = y; }
        /// <summary>X.</summary>
        public int X { get; set; }
        /// <summary>Y.</summary>
        public int Y { get; set; }
    }

    /// <summary>A float point.</summary>
    public class PointF : Java.Lang.Object
    {
        /// <summary>A point.</summary>
        public PointF(float x, float y) { X = x; Y = y; }
        /// <summary>X.</summary>
        public float X { get; set; }
        /// <summary>Y.</summary>
        public float Y { get; set; }
    }

    /// <summary>An integer rectangle.</summary>
    public class Rect : Java.Lang.Object
    {
        /// <summary>An empty rectangle.</summary>
        public Rect() { }
        /// <summary>A rectangle from its edges.</summary>
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
        /// <summary>Left edge.</summary>
        public int Left { get; set; }
        /// <summary>Top edge.</summary>
        public int Top { get; set; }
        /// <summary>Right edge.</summary>
        public int Right { get; set; }
        /// <summary>Bottom edge.</summary>
        public int Bottom { get; set; }
        /// <summary>Width.</summary>
        public int Width() => Right - Left;
        /// <summary>Height.</summary>
        public int Height() => Bottom - Top;
        /// <summary>Whether a point lies inside.</summary>
        public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
        /// <summary>Sets all edges.</summary>
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        /// <inheritdoc/>
        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
    }

    /// <summary>A 4x5 colour matrix.</summary>
    public class ColorMatrix : Java.Lang.Object
    {
        /// <summary>The row-major matrix (identity at first).</summary>
        public float[] Array { get; } = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

        /// <summary>Sets the matrix to change saturation (0 = grey, 1 = unchanged).</summary>
        public void SetSaturation(float sat)
        {
            float inv = 1 - sat, r = 0.213f * inv, g = 0.715f * inv, b = 0.072f * inv;
            float[] m = { r + sat, g, b, 0, 0, r, g + sat, b, 0, 0, r, g, b + sat, 0, 0, 0, 0, 0, 1, 0 };
            m.CopyTo(Array, 0);
        }
    }

    /// <summary>Changes colours as they are drawn.</summary>
    public abstract class ColorFilter : Java.Lang.Object
    {
        internal abstract Color Apply(Color color);
    }

    /// <summary>A colour filter applying a colour matrix.</summary>
    public class ColorMatrixColorFilter : ColorFilter
    {
        private readonly float[] _m;
        /// <summary>A filter from a matrix.</summary>
        public ColorMatrixColorFilter(ColorMatrix matrix) { _m = (float[])matrix.Array.Clone(); }

        internal override Color Apply(Color c)
        {
            Func<int, int> row = i => (int)Math.Clamp(_m[i] * c.R + _m[i + 1] * c.G + _m[i + 2] * c.B + _m[i + 3] * c.A + _m[i + 4], 0, 255);
            return new Color(row(0), row(5), row(10), row(15));
        }
    }

    /// <summary>Changes how paths are stroked.</summary>
    public abstract class PathEffect : Java.Lang.Object { }

    /// <summary>Dashed strokes.</summary>
    public class DashPathEffect : PathEffect
    {
        /// <summary>A dash pattern (on/off lengths) starting at a phase.</summary>
        public DashPathEffect(float[] intervals, float phase) { Intervals = intervals; Phase = phase; }
        /// <summary>On/off lengths.</summary>
        public float[] Intervals { get; }
        /// <summary>Start offset.</summary>
        public float Phase { get; }
    }

    /// <summary>A font face.</summary>
    public class Typeface : Java.Lang.Object
    {
        private Typeface(string name) { Name = name; }
        /// <summary>The font name (asset path).</summary>
        public string Name { get; }
        /// <summary>The default face.</summary>
        public static Typeface Default { get; } = new Typeface("sans-serif");
        /// <summary>A face from a font asset (the asset must exist).</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path)
        {
            using (assets.Open(path)) { }
            return new Typeface(path);
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Something that can be drawn.</summary>
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>Where it draws.</summary>
        public Rect Bounds { get; set; } = new Rect();
        /// <summary>Smallest width it wants.</summary>
        public virtual int MinimumWidth => 0;
        /// <summary>Smallest height it wants.</summary>
        public virtual int MinimumHeight => 0;
        /// <summary>The resource it came from (0 when made in code).</summary>
        public int ResourceId { get; protected set; }
        /// <summary>Draws into a canvas.</summary>
        public abstract void Draw(Canvas canvas);

        /// <summary>A blank drawable standing for a drawable resource (drawables are not rendered here).</summary>
        public sealed class Blank : Drawable
        {
            /// <summary>The blank drawable of a resource.</summary>
            public Blank(int resourceId, string name) { ResourceId = resourceId; Name = name; }
            /// <summary>The resource name.</summary>
            public string Name { get; }
            /// <summary>Draws nothing: the resource's picture is not available.</summary>
            public override void Draw(Canvas canvas) { }
            /// <inheritdoc/>
            public override string ToString() => "@drawable/" + Name;
        }
    }

    /// <summary>Draws a bitmap.</summary>
    public class BitmapDrawable : Drawable
    {
        /// <summary>A drawable of a bitmap.</summary>
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        /// <summary>The bitmap.</summary>
        public Bitmap Bitmap { get; }
        /// <inheritdoc/>
        public override int MinimumWidth => Bitmap?.Width ?? 0;
        /// <inheritdoc/>
        public override int MinimumHeight => Bitmap?.Height ?? 0;
        /// <summary>Draws the bitmap scaled into the bounds.</summary>
        public override void Draw(Canvas canvas) => canvas.DrawBitmap(Bitmap, new Rect(0, 0, Bitmap.Width, Bitmap.Height), Bounds, null);
    }

    /// <summary>Fills with a colour.</summary>
    public class ColorDrawable : Drawable
    {
        /// <summary>A drawable of a colour.</summary>
        public ColorDrawable(Color color) { Color = color; }
        /// <summary>The colour.</summary>
        public Color Color { get; set; }
        /// <summary>Fills the bounds.</summary>
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, new Paint { Color = Color });
        /// <inheritdoc/>
        public override string ToString() => Color.ToString();
    }
}
