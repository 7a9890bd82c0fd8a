/*
 * An image view that shows a loading dial and keeps a spin animation running while it is visible.
 * The animation starts on the first draw or when the view is set to Visible, and it is cleared
 * when the view is hidden.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Raldalia.Droid.Controls
{
    public class Spinner : ImageView
    {
        /// <summary>
        /// This flag keeps OnDraw from restarting the animation on every frame, which would reset
        /// the rotation each time.
        /// </summary>
        private bool _animationStarted;

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetImageResource(Resource.Drawable.loading_dial_small);
        }

        public override ViewStates Visibility
        {
            get
            {
                return base.Visibility;
            }

            set
            {
                base.Visibility = value;

                // Both Invisible and Gone clear the animation and the flag, so the next change to
                // Visible starts the spin again.
                if (value != ViewStates.Visible)
                {
                    _animationStarted = false;
                    ClearAnimation();
                }
                else
                {
                    if (!_animationStarted)
                    {
                        StartSpin();
                    }
                }
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (!_animationStarted)
            {
                StartSpin();
            }
        }

        private void StartSpin()
        {
            var anim = AnimationUtils.LoadAnimation(this.Context, Resource.Animation.spinner);
            StartAnimation(anim);
            _animationStarted = true;
        }
    }
}
