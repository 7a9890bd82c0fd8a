/*
 * Carries no data beyond its sender, so subscribers react to the message type alone.
 */
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Core.Domain.Content.Model
{
    public class ServiceChosenMessage : MvxMessage
    {
        public ServiceChosenMessage(object sender) : base(sender)
        {
            
        }
    }
}
