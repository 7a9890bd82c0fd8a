/*
 * Hands out UDP socket receivers through the IUdpSocketReceiverProvider interface instead of
 * callers constructing them.
 */
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Teltetec.Core.Infrastructure.Logging;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;

namespace Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging
{
	public class UdpSocketReceiverProvider : IUdpSocketReceiverProvider
	{
		/// <summary>
		/// Every call builds a new receiver; none is cached or shared.
		/// </summary>
		public IUdpSocketReceiver Create() => new UdpSocketReceiver();
	}
}
