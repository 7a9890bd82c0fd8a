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
                    var bitmap = bytes == null || bytes.Length == 0 ? null : BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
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
