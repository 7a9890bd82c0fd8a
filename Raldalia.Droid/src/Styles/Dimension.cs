/*
 * Holds fixed layout sizes; the mini player height is always 64.
 */
using Android.Graphics;

namespace Raldalia.Droid.Styles
{
	public static class Dimension
	{
		public static int MiniPlayerHeight
		{
			get { return 64; }
		}										   
	}
}
