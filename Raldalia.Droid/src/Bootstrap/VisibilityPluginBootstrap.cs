/*
 * Registers the MvvmCross Visibility plugin's loader as an Android plugin bootstrap action.
 */
using MvvmCross.Platform.Plugins;

namespace Raldalia.Droid.Bootstrap
{
    public class VisibilityPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Visibility.PluginLoader>
    {
    }
}
