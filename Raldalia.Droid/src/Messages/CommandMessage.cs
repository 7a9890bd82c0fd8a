/*
 * Messenger message that carries a command name and an arbitrary parameter from a sender. Both
 * values stay writable after construction.
 */
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Droid.Messages
{
    public class CommandMessage : MvxMessage
    {
        public CommandMessage(object sender, string command, object item) : base(sender)
        {
            Command = command;
            Parameter = item;
        }

        public string Command { get; set; }
        public object Parameter { get; set; }
    }
}
