// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidPhotoProvider.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Media;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IPhotoProvider"/> through the system's image picker (ACTION_GET_CONTENT for "image/*"), started from a
    /// small screen of its own that waits for the picker's answer. One pick at a time; a pick asked for while another
    /// is open waits for the same answer.
    /// </summary>
    public class AndroidPhotoProvider : IPhotoProvider
    {
        private static readonly object _lock = new object();
        private static TaskCompletionSource<Stream> _pending;

        /// <inheritdoc/>
        public Task<Stream> PickPhotoAsync()
        {
            lock (_lock)
            {
                if (_pending != null)
                {
                    return _pending.Task;
                }

                _pending = new TaskCompletionSource<Stream>(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            var task = _pending.Task;
            UiThread.Run(() =>
            {
                var context = UiThread.CurrentContext;
                var intent = new Intent(context, typeof(PhotoPickerActivity));
                if (!(context is Activity))
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                }

                context.StartActivity(intent);
            });
            return task;
        }

        /// <summary>Ends the pick in progress with the photo (null: cancelled).</summary>
        internal static void Complete(Stream photo)
        {
            TaskCompletionSource<Stream> pending;
            lock (_lock)
            {
                pending = _pending;
                _pending = null;
            }

            pending?.TrySetResult(photo);
        }
    }

    /// <summary>Opens the system image picker for <see cref="AndroidPhotoProvider"/> and passes its answer on.</summary>
    [Activity(Label = "Choose photo")]
    public class PhotoPickerActivity : Activity
    {
        private const int PickRequest = 4711;

        /// <summary>Opens the picker.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // ACTION_GET_CONTENT for images ("image/*").
            var pick = new Intent("android.intent.action.GET_CONTENT");
            pick.PutExtra("type", "image/*");
            StartActivityForResult(pick, PickRequest);
        }

        /// <summary>Reads the chosen photo (a copy in memory) and closes.</summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode != PickRequest)
            {
                return;
            }

            Stream photo = null;
            if (resultCode == Result.Ok && data?.Data != null)
            {
                try
                {
                    using (var input = OpenInputStream(data.Data))
                    {
                        var copy = new MemoryStream();
                        input.CopyTo(copy);
                        copy.Position = 0;
                        photo = copy;
                    }
                }
                catch (Exception e)
                {
                    Logger.Warning($"AndroidPhotoProvider: cannot read {data.Data}: {e.Message}");
                }
            }

            AndroidPhotoProvider.Complete(photo);
            Finish();
        }

        /// <summary>Opens a picked file:// (or plain path) address.</summary>
        private static Stream OpenInputStream(Android.Net.Uri uri)
        {
            string text = uri.ToString();
            return File.OpenRead(text.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(text).LocalPath : text);
        }

        /// <summary>A screen closed without an answer cancels the pick.</summary>
        protected override void OnDestroy()
        {
            AndroidPhotoProvider.Complete(null);
            base.OnDestroy();
        }
    }
}
