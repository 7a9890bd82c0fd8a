/*
 * An image view that picks one of five default drawables at random and loads it each time the view
 * is attached to a window.
 */
using System;
using Android.Content;
using Android.Util;
using Teltetec.DroidHelpers.Controls;

namespace Raldalia.Droid.Controls
{
    public class PlayMeDefaultImageView : EnhancedImageView
    {
        public PlayMeDefaultImageView(Context context) : base(context)
        {
        }

        public PlayMeDefaultImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PlayMeDefaultImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// The choice is made on every attach, so a view that is detached and reattached may show a
        /// different image than before.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            var rnd = new Random();

            // Next excludes its upper bound, so the result runs from 1 to 5, one value per case.
            var rndDrawable = rnd.Next(1, 6);
            var resDrawableId = -1;
            switch (rndDrawable)
            {
                case 1:
                    resDrawableId = Resource.Drawable.play_me_default_01;
                    break;
                case 2:
                    resDrawableId = Resource.Drawable.play_me_default_02;
                    break;
                case 3:
                    resDrawableId = Resource.Drawable.play_me_default_03;
                    break;
                case 4:
                    resDrawableId = Resource.Drawable.play_me_default_04;
                    break;
                case 5:
                    resDrawableId = Resource.Drawable.play_me_default_05;
                    break;
                default:
                    //don't do anything we have no cover
                    break;

            }
            // The -1 starting value means no drawable was chosen. Only a positive resource id is
            // loaded.
            if (resDrawableId > 0)
            {
                LoadImage(resDrawableId);
            }
        }
    }
}
