/*
 * Registers the MvvmCross Messenger plugin's loader as an Android plugin bootstrap action.
 */
using MvvmCross.Platform.Plugins;

namespace Raldalia.Droid.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<MvvmCross.Plugins.Messenger.PluginLoader>
    {
    }
}
