/*
 * Runs the first-use guide as a swipeable pager of five steps, with a row of dot indicators.
 * OnCreate finds the pager and the dot row, picks a language index from the device locale, builds
 * GuideStepAdapter with that index and a screen flag, and registers the activity as both the
 * page-change and the touch listener. Selecting a page moves the enabled dot from the index in pos
 * to the new page. A long enough leftward swipe on the last page tears the pager down and runs the
 * view model's next-step command. The back button is ignored.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using System;
using Java.Util;

namespace Raldalia.Droid.Views.FTU
{
    [Activity(
        Theme = "@style/Themes.Fullscreen",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class GuiderView : RaldaliaView<GuiderViewModel>, ViewPager.IOnPageChangeListener, View.IOnTouchListener
    {

        public GuiderView() : base(Resource.Layout.layout_guider)
        {
        }
        #region IOnPageChangeListener接口

        /// <summary>
        /// Language indices passed to GuideStepAdapter as languagePosition.
        /// </summary>
        public readonly int EnglishPos = 0;
        public readonly int ChinaPos = 1;
        public readonly int RussiaPos = 2;
        public readonly int DeutschPos = 3;
        public readonly int PolskaPos = 4;

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageScrollStateChanged(int state)
        {

        }

        /// <summary>
        /// pos still holds the previous page here, so the old dot is disabled before pos is
        /// updated; every position needs a matching child in indicators.
        /// </summary>
        public void OnPageSelected(int position)
        {
            indicators.GetChildAt(pos).Enabled = false;
            indicators.GetChildAt(position).Enabled = true;
            pos = position;
        }
        #endregion

        #region IOnTouchListener接口
        private float startX;
        private float endX;


        /// <summary>
        /// Returning false leaves the event unconsumed, so the ViewPager still pages normally.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down://按下view
                    startX = e.GetX();//记录起点坐标
                    // endX is reset to startX on Down, so events before the Up give detaX 0 and
                    // cannot trigger the exit.
                    endX = startX;
                    break;
                case MotionEventActions.Up://释放view
                    endX = e.GetX();//记录终点坐标
                    break;
                default:
                    break;
            }
            Android.Graphics.Point size = new Android.Graphics.Point();
            WindowManager.DefaultDisplay.GetSize(size);
            int width = size.X;

            // detaX is positive when the finger moved left. On a 1080 px wide screen the threshold
            // is 108; Down at x 900 and Up at x 700 give 200, which triggers the exit on page 4.
            int detaX = (int)(startX - endX);
            if (pos == guiderSize - 1 && detaX > width / 10)
            {
                // Listeners are removed before the fields are nulled, so no further page or touch
                // callback reaches code that reads viewPager or indicators.
                viewPager.RemoveOnPageChangeListener(this);
                viewPager.SetOnTouchListener(null);
                viewPager.Adapter = null;
                viewPager = null;
                adapter = null;
                indicators = null;
                // The returned task is not awaited, so OnTouch returns at once.
                ViewModel.StepIntoNextViewCommand.ExecuteAsync();
            }

            return false;
        }

        #endregion

        private ViewPager viewPager;
        private GuideStepAdapter adapter;
        private LinearLayout indicators;
        /// <summary>
        /// Used as raw pixels for the dot size and converted from dp only for the gap between dots.
        /// </summary>
        private int radius = 20;
        /// <summary>
        /// Must equal the number of pages and the five dots added in InitIndicator, since pos is
        /// compared with guiderSize - 1 to detect the last page.
        /// </summary>
        private int guiderSize = 5;
        private int pos;
        private int languagePosition;
        private bool isScreenLarge;




        /// <summary>
        /// Empty override, so back presses do nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
            //do nothing  
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            viewPager = FindViewById<ViewPager>(Resource.Id.guider_viewpage);
            indicators = FindViewById<LinearLayout>(Resource.Id.indicators);
            // Must run before the adapter is built, because the adapter takes languagePosition and
            // isScreenLarge.
            InitLanguageAndScreenParam();
            adapter = new GuideStepAdapter(SupportFragmentManager, languagePosition, isScreenLarge);
            viewPager.Adapter = adapter;
            viewPager.AddOnPageChangeListener(this);
            viewPager.SetOnTouchListener(this);
            InitIndicator();
            // pos defaults to 0, so enabling the first dot matches the starting page.
            this.indicators.GetChildAt(0).Enabled = true;
        }


        /// <summary>
        /// Picks the guide language from the device locale. Any other language keeps
        /// languagePosition at 0, which matches EnglishPos.
        /// </summary>
        private void InitLanguageAndScreenParam()
        {
            // Language is the locale's lower-case language code, compared exactly.
            string currentLang = Java.Util.Locale.Default.Language;
            
            //set current language
            if (currentLang.Equals("en"))
            {
                languagePosition = EnglishPos;
            }
            else if (currentLang.Equals("zh"))
            {
                languagePosition = ChinaPos;
            }
            else if (currentLang.Equals("ru"))
            {
                languagePosition = RussiaPos;
            }
            else if (currentLang.Equals("de"))
            {
                languagePosition = DeutschPos;
            }
            else if (currentLang.Equals("pl"))
            {
                languagePosition = PolskaPos;
            }
            //set screen size
            Android.Graphics.Point size = new Android.Graphics.Point();
            this.WindowManager.DefaultDisplay.GetSize(size);
            int width = size.X;
            int height = size.Y;
            isScreenLarge = height > 2700;
            isScreenLarge = false;
            Android.Util.Log.Error("---alex.doe->GuideStepAdapter---", "Cur screen width is : " + width + " screen height is : " + height);
        }

        private void InitIndicator()
        {
            // Each dot starts disabled; its Enabled state is what OnPageSelected toggles to mark
            // the current page.
            for (int i = 0; i < 5; i++)
            {
                ImageView imageView = new ImageView(BaseContext);
                imageView.SetBackgroundResource(Resource.Drawable.guider_bg_viewpage_indicator);
                imageView.Enabled = false;
                LinearLayout.LayoutParams paramsIndicator = new LinearLayout.LayoutParams(radius, radius);

                // The first dot gets no left margin, so the row starts flush and only the gaps
                // between dots are spaced.
                if (i != 0)
                {
                    paramsIndicator.LeftMargin = radius.DpToPixels();
                }

                this.indicators.AddView(imageView, paramsIndicator);
            }

        }
    }
}
