// Plain stand-in for the Android-only libraries the app uses: Picasso transformations, Flexbox, GifImageView and RecyclerViewAnimators (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Square.Picasso
{
    /// <summary>Changes a loaded image.</summary>
    public interface ITransformation : IJavaObject
    {
        /// <summary>A key naming the transformation (for caching).</summary>
        string Key { get; }
        /// <summary>Returns the transformed bitmap.</summary>
        Bitmap Transform(Bitmap source);
    }
}

namespace Com.Google.Android.Flexbox
{
    /// <summary>Lays children out in wrapping rows; <see cref="FlexLines"/> tells how they wrapped.</summary>
    public class FlexboxLayout : ViewGroup
    {
        /// <summary>Inflated from a layout.</summary>
        public FlexboxLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The rows: children fill a row until the next one does not fit the width.</summary>
        public IList<FlexLine> FlexLines
        {
            get
            {
                var lines = new List<FlexLine>();
                int width = MeasuredWidth - PaddingLeft - PaddingRight, used = 0;
                for (int i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);
                    if (child.Visibility == ViewStates.Gone)
                    {
                        continue;
                    }
                    int size = child.MeasuredWidth + (child.LayoutParameters is MarginLayoutParams m ? m.LeftMargin + m.RightMargin : 0);
                    if (lines.Count == 0 || used + size > width)
                    {
                        lines.Add(new FlexLine());
                        used = 0;
                    }
                    lines[lines.Count - 1].ItemCount++;
                    used += size;
                }
                return lines;
            }
        }

        internal override int StackOrientation => 1;
    }

    /// <summary>A row of a flexbox.</summary>
    public class FlexLine : Java.Lang.Object
    {
        /// <summary>Number of items in the row.</summary>
        public int ItemCount { get; internal set; }
    }
}

namespace Felipecsl.GifImageViewLibrary
{
    /// <summary>Plays a GIF given as bytes. Frames are not decoded here: the frame is a blank bitmap of the GIF's size.</summary>
    public class GifImageView : Android.Widget.ImageView
    {
        private byte[] _bytes;

        /// <summary>Made in code.</summary>
        public GifImageView(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public GifImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>Receives each frame before it is shown.</summary>
        public IOnFrameAvailableListener OnFrameAvailableListener { get; set; }
        /// <summary>Whether it is playing.</summary>
        public bool IsAnimating { get; private set; }

        /// <summary>Sets the GIF data.</summary>
        public void SetBytes(byte[] bytes) => _bytes = bytes;

        /// <summary>Starts playing: shows the (blank) frame, passed through the listener, on the UI loop.</summary>
        public void StartAnimation()
        {
            var bytes = _bytes;
            if (bytes == null || bytes.Length < 10 || bytes[0] != 'G' || bytes[1] != 'I' || bytes[2] != 'F')
            {
                return;
            }
            IsAnimating = true;
            Post(() =>
            {
                if (IsAnimating && bytes == _bytes)
                {
                    var frame = new Bitmap(bytes[6] | bytes[7] << 8, bytes[8] | bytes[9] << 8);
                    SetImageBitmap(OnFrameAvailableListener?.OnFrameAvailable(frame) ?? frame);
                }
            });
        }

        /// <summary>Stops playing.</summary>
        public void StopAnimation() => IsAnimating = false;
        /// <summary>Stops and drops the GIF.</summary>
        public void Clear() { IsAnimating = false; _bytes = null; SetImageDrawable(null); }

        /// <summary>Receives frames.</summary>
        public interface IOnFrameAvailableListener : IJavaObject
        {
            /// <summary>Returns the bitmap to show for a frame.</summary>
            Bitmap OnFrameAvailable(Bitmap bitmap);
        }
    }
}

namespace RecyclerViewAnimators.Animators
{
    /// <summary>An item animator that runs subclass-defined add and remove animations.</summary>
    public abstract class BaseItemAnimator : SimpleItemAnimator
    {
        private readonly List<RecyclerView.ViewHolder> _adds = new List<RecyclerView.ViewHolder>();
        private readonly List<RecyclerView.ViewHolder> _removes = new List<RecyclerView.ViewHolder>();
        private readonly List<RecyclerView.ViewHolder> _running = new List<RecyclerView.ViewHolder>();

        /// <summary>Creates the animator.</summary>
        protected BaseItemAnimator() { }
        /// <summary>The interpolator for subclasses.</summary>
        protected IInterpolator MInterpolator { get; set; } = new DecelerateInterpolator();
        /// <summary>Sets the interpolator.</summary>
        public void SetInterpolator(IInterpolator interpolator) => MInterpolator = interpolator;
        /// <summary>Prepares an added item (e.g. moves it off-screen).</summary>
        protected virtual void PreAnimateAddImpl(RecyclerView.ViewHolder holder) { }
        /// <summary>Animates an added item in.</summary>
        protected abstract void AnimateAddImpl(RecyclerView.ViewHolder holder);
        /// <summary>Animates a removed item out.</summary>
        protected abstract void AnimateRemoveImpl(RecyclerView.ViewHolder holder);

        /// <inheritdoc/>
        public override bool AnimateAdd(RecyclerView.ViewHolder holder) { PreAnimateAddImpl(holder); _adds.Add(holder); return true; }
        /// <inheritdoc/>
        public override bool AnimateRemove(RecyclerView.ViewHolder holder) { _removes.Add(holder); return true; }

        /// <summary>Runs the removes, then the adds.</summary>
        public override void RunPendingAnimations()
        {
            var removes = _removes.ToList();
            var adds = _adds.ToList();
            _removes.Clear();
            _adds.Clear();
            _running.AddRange(removes.Concat(adds));
            removes.ForEach(AnimateRemoveImpl);
            adds.ForEach(AnimateAddImpl);
        }

        /// <summary>Whether an add or remove animation has not reported its end.</summary>
        public bool IsRunning => _running.Count > 0;

        /// <summary>Reports the end of an item's animation to the animator.</summary>
        protected abstract class VpaListener : Java.Lang.Object, Android.Support.V4.View.IViewPropertyAnimatorListener
        {
            private readonly BaseItemAnimator _animator;
            private readonly RecyclerView.ViewHolder _holder;
            /// <summary>A listener for one item's animation.</summary>
            protected VpaListener(BaseItemAnimator animator, RecyclerView.ViewHolder holder) { _animator = animator; _holder = holder; }
            /// <inheritdoc/>
            public void OnAnimationEnd(View view) => _animator._running.Remove(_holder);
        }

        /// <summary>Reports the end of an add animation.</summary>
        protected class DefaultAddVpaListener : VpaListener
        {
            /// <summary>A listener for one item's add animation.</summary>
            public DefaultAddVpaListener(BaseItemAnimator animator, RecyclerView.ViewHolder holder) : base(animator, holder) { }
        }

        /// <summary>Reports the end of a remove animation.</summary>
        protected class DefaultRemoveVpaListener : VpaListener
        {
            /// <summary>A listener for one item's remove animation.</summary>
            public DefaultRemoveVpaListener(BaseItemAnimator animator, RecyclerView.ViewHolder holder) : base(animator, holder) { }
        }
    }
}
