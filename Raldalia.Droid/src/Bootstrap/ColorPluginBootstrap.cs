/*
 * Registers the MvvmCross Color plugin's loader as an Android plugin bootstrap action.
 */
using MvvmCross.Platform.Plugins;

namespace Raldalia.Droid.Bootstrap
{
    public class ColorPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Color.PluginLoader>
    {
    }
}
