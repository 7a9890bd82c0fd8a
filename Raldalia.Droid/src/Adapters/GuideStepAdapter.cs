/*
 * Supplies one guide fragment per GIF in a swipeable pager, passing each fragment its page index
 * and the asset path of its GIF. The folder comes from a per-language array chosen by screen size,
 * and the file name from the page position.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Raldalia.Core.Domain;
using Raldalia.Droid.Views.FTU;

namespace Raldalia.Droid.Adapters
{
    public class GuideStepAdapter : FragmentPagerAdapter
    {

        private int languagePos;
        private bool isScreenLarge;

        /// <summary>
        /// Both folder arrays are indexed by languagePos, so it must be 0–4.
        /// </summary>
        private string[] bigGifPaths = { "Guide/zh_big/", "Guide/zh_big/", "Guide/zh_big/", "Guide/zh_big/", "Guide/zh_big/" };
        private string[] smallGifPaths = { "Guide/zh_small/", "Guide/zh_small/", "Guide/zh_small/", "Guide/zh_small/", "Guide/zh_small/" };
        private string[] gifs = { "guide01.gif", "guide02.gif", "guide03.gif", "guide04.gif", "guide05.gif" };

        public GuideStepAdapter(FragmentManager fm, int languagePos, bool isScreenLarge) : base(fm)
        {
            this.languagePos = languagePos;
            this.isScreenLarge = isScreenLarge;

            Log.Error("---alex.rowe->GuideStepAdapter---", "Cur languagePos is : " + languagePos + " cur isScreenLarge is : " + isScreenLarge);
        }

        /// <summary>
        /// The page count follows the GIF list, not the folder arrays.
        /// </summary>
        public override int Count => gifs.Length;

        public override Fragment GetItem(int position)
        {
            GuiderFragment fragment = new GuiderFragment();
            Bundle bundle = new Bundle();

            String path = GetGifPath();

            bundle.PutInt("position", position);
            // For example, position 2 on a large screen gives the big folder at languagePos
            // followed by "guide03.gif".
            bundle.PutString("filename", path + gifs[position]);
            fragment.Arguments = bundle;
            return fragment;
        }

        private String GetGifPath()
        {
            String path;

            if (isScreenLarge)
                path = bigGifPaths[languagePos];
            else
                path = smallGifPaths[languagePos];

            return path;
        }
    }
}
