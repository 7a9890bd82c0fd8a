// Replaces the maker's missing Teltetec.DroidHelpers.Controls.EnhancedImageView.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using MvvmCross.Platform;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Media;
using Teltetec.DroidHelpers.PlatformSpecific;
using Teltetec.DroidHelpers.Support;

namespace Teltetec.DroidHelpers.Controls
{
    /// <summary>
    /// An image view that loads its picture from an address (bind <see cref="ImageUrl"/>), optionally through a named
    /// image transformation (<see cref="Transformation"/>, layout attribute <c>transformation</c>), with a foreground
    /// drawn over the picture. Downloads go through the registered <see cref="IImageDownloader"/> off the UI thread;
    /// decoded pictures are kept in a small memory cache. <see cref="SuccessLoad"/> is raised on the UI thread once a
    /// picture is shown.
    /// </summary>
    public class EnhancedImageView : ImageView
    {
        private const int CacheSize = 64;
        private static readonly ConcurrentDictionary<string, Bitmap> _cache = new ConcurrentDictionary<string, Bitmap>(StringComparer.Ordinal);
        private string _imageUrl;
        private int _loadVersion;
        private Drawable _foreground;

        /// <summary>A view made in code.</summary>
        public EnhancedImageView(Context context) : base(context)
        {
        }

        /// <summary>A view inflated from a layout.</summary>
        public EnhancedImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        /// <summary>A view inflated from a layout with a default style.</summary>
        public EnhancedImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Transformation = attrs?.GetAttributeValue(null, "transformation");
        }

        /// <summary>Raised on the UI thread each time a loaded picture is shown.</summary>
        public event EventHandler SuccessLoad;

        /// <summary>
        /// The picture's address (http/https/file); setting it starts loading and clears the current picture until the new
        /// one arrives; null or empty clears the view.
        /// </summary>
        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                if (value == _imageUrl)
                {
                    return;
                }

                _imageUrl = value;
                LoadUrl(value);
            }
        }

        /// <summary>Name of the image transformation applied to loaded pictures (see <see cref="ImageTransformationCache"/>); null for none.</summary>
        public string Transformation { get; set; }

        /// <summary>The drawable drawn over the picture; null for none.</summary>
        public Drawable Foreground => _foreground;

        /// <summary>Cancels any load in progress and removes the picture (e.g. when a list row is recycled).</summary>
        public void Clear()
        {
            _loadVersion++;
            _imageUrl = null;
            SetImageDrawable(null);
        }

        /// <summary>Shows a drawable resource (through the transformation when it is a bitmap), cancelling any address load.</summary>
        public void LoadImage(int drawableResId)
        {
            _loadVersion++;
            _imageUrl = null;
            var drawable = Resources.GetDrawable(drawableResId);
            var transformation = ImageTransformationCache.Get(Transformation);
            if (transformation != null && drawable is BitmapDrawable bitmapDrawable && bitmapDrawable.Bitmap != null)
            {
                SetImageBitmap(transformation.Transform(bitmapDrawable.Bitmap.Copy(Bitmap.Config.Argb8888, true)));
            }
            else
            {
                SetImageDrawable(drawable);
            }

            SuccessLoad?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Sets the drawable drawn over the picture (null removes it).</summary>
        public void SetForeground(Drawable foreground)
        {
            _foreground = foreground;
            Invalidate();
        }

        /// <inheritdoc/>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (_foreground != null)
            {
                _foreground.Bounds = new Rect(0, 0, Width, Height);
                _foreground.Draw(canvas);
            }
        }

        private void LoadUrl(string url)
        {
            int version = ++_loadVersion;
            SetImageDrawable(null);
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                Logger.Warning($"EnhancedImageView: not an image address: '{url}'");
                return;
            }

            string transformationName = Transformation;
            string key = url + "|" + transformationName;
            if (_cache.TryGetValue(key, out var cached) && !cached.IsRecycled)
            {
                Show(cached, version);
                return;
            }

            var downloader = Mvx.TryResolve<IImageDownloader>(out var registered) ? registered : new AndroidImageDownloader();
            Task.Run(async () =>
            {
                try
                {
                    var bytes = await downloader.DownloadAsync(uri).ConfigureAwait(false);
                    var bitmap = bytes == null || bytes.Length == 0 ? null : Decode(bytes);
                    if (bitmap == null)
                    {
                        Logger.Warning($"EnhancedImageView: no picture at {url}");
                        return;
                    }

                    var transformation = ImageTransformationCache.Get(transformationName);
                    bitmap = transformation?.Transform(bitmap) ?? bitmap;
                    if (_cache.Count >= CacheSize)
                    {
                        _cache.Clear();
                    }

                    _cache[key] = bitmap;
                    Post(() => Show(bitmap, version));
                }
                catch (Exception e)
                {
                    Logger.Warning($"EnhancedImageView: loading {url} failed: {e.Message}");
                }
            });
        }

        /// <summary>
        /// A bitmap of the picture's size (PNG, GIF or JPEG), blank: the stand-in Android has no image decoder yet
        /// (BitmapFactory.DecodeByteArray on a phone); null when the data is no picture.
        /// </summary>
        private static Bitmap Decode(byte[] data)
        {
            int Big(int at) => data[at] << 8 | data[at + 1];
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return new Bitmap(Big(16) << 16 | Big(18), Big(20) << 16 | Big(22));
            }

            if (data.Length >= 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                return new Bitmap(data[6] | data[7] << 8, data[8] | data[9] << 8);
            }

            // JPEG: walk the segments to the frame header (SOF0..SOF15 but DHT, JPG and DAC).
            for (int at = 2; data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8 && at + 9 < data.Length; at += 2 + Big(at + 2))
            {
                if (data[at] != 0xFF)
                {
                    break;
                }

                int marker = data[at + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return new Bitmap(Big(at + 7), Big(at + 5));
                }
            }

            return null;
        }

        private void Show(Bitmap bitmap, int version)
        {
            // A newer address, Clear or LoadImage since this load started wins.
            if (version != _loadVersion)
            {
                return;
            }

            SetImageBitmap(bitmap);
            SuccessLoad?.Invoke(this, EventArgs.Empty);
        }
    }
}
