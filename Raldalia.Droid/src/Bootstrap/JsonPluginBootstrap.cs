/*
 * Registers the MvvmCross Json plugin's loader as an Android plugin bootstrap action.
 */
using MvvmCross.Platform.Plugins;

namespace Raldalia.Droid.Bootstrap
{
    public class JsonPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Json.PluginLoader>
    {
    }
}
