/*
 * Shows one animated GIF step of a guide, chosen by the file name in the fragment arguments. The
 * inflated view is kept in a field, so later OnCreateView calls reuse it instead of inflating and
 * decoding again. The GIF is read whole from the app assets into a byte array and handed to
 * GifImageView. The fragment registers itself as the frame listener and forces a garbage
 * collection on every frame. OnDestroy stops and clears the animation and drops the listener.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using System.IO;
using Android.Graphics;
using Felipecsl.GifImageViewLibrary;
using Android.Widget;

namespace Raldalia.Droid.Views.FTU
{
    public class GuiderFragment : Fragment,GifImageView.IOnFrameAvailableListener
    {
        private View view;
        private string name;
        private int pos;
        private GifImageView gifImageView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A view can have only one parent, so the cached view is detached from its old
            // container first; Android throws when a child that still has a parent is added again.
            if (view != null)
            {
                ViewGroup parent = (ViewGroup)view.Parent;
                if (parent != null)
                {
                    parent.RemoveView(view);
                }
                return view;
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.layout_guiding, container, false);
                // Both arguments have defaults, so a missing key gives position 0 and an empty
                // file name.
                pos = this.Arguments.GetInt("position", 0);
                name = this.Arguments.GetString("filename", string.Empty);
                gifImageView = view.FindViewById<GifImageView>(Resource.Id.guider_step_gif_image);
                var bytes = ReadGifBytesFromAssets(name);
                gifImageView.SetBytes(bytes);
                gifImageView.StartAnimation();
                gifImageView.OnFrameAvailableListener = this;
            }

            return view;
        }

        /// <summary>
        /// Runs once per decoded frame and returns the bitmap unchanged, so the frame is shown as
        /// decoded; only the forced collection is added.
        /// </summary>
        public Bitmap OnFrameAvailable(Bitmap bitmap)
        {
            GC.Collect();
            return bitmap;
        }

        public override void OnDestroy()
        {
            // Relies on OnCreateView having run, since that is where gifImageView is assigned.
            gifImageView.StopAnimation();
            gifImageView.Clear();
            gifImageView.OnFrameAvailableListener = null;
            gifImageView = null;
            base.OnDestroy();
        }

        private byte[] ReadGifBytesFromAssets(string filename)
        {
            byte[] gifBytes;
            // The StreamReader is used only for its BaseStream, so the GIF bytes are copied raw
            // and no text decoding takes place.
            using (var stream = new StreamReader(Activity.Assets.Open(filename)))
            {
                gifBytes = null;
                using (var ms = new MemoryStream())
                {
                    stream.BaseStream.CopyTo(ms);
                    gifBytes = ms.ToArray();
                    ms.Close();
                }

                stream.Close();
            }

            return gifBytes;
        }
    }
}
