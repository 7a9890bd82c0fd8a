/*
 * Controls device search: start, restart, pause and resume; only Disconnect is awaitable.
 */
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
	public interface IAudioDeviceDiscovery
	{
		void Search();
        void ReSearch();
		Task Disconnect();
        void Pause();
        void Resume();
	}
}
