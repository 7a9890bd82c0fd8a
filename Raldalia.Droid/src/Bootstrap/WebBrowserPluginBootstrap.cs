/*
 * Registers the MvvmCross WebBrowser plugin's loader as an Android plugin bootstrap action.
 */
using MvvmCross.Platform.Plugins;

namespace Raldalia.Droid.Bootstrap
{
    public class WebBrowserPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.WebBrowser.PluginLoader>
    {
    }
}
