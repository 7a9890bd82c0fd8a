/*
 * Extends IPlayer and IPlayerCapabilities with progress events, audio device selection, artwork,
 * and suspend and resume calls that each take a fromPlayer flag.
 */
using System;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;

namespace Raldalia.Core.Domain.Player.Model
{
	public interface IRaldaliaPlayer : IPlayer, IPlayerCapabilities
	{
		event EventHandler<ProgressMessage> ProgressChanged;

		AudioDevice CurrentDevice { get; }

		/// <summary>
		/// Unlike the read-only CurrentDevice, this can be set, and SetCurrentDevice also takes a
		/// force flag.
		/// </summary>
		AudioDevice Device { get; set; }

		string Artwork { get;  }

		void Resume(bool fromPlayer = false);

		void Suspend(bool fromPlayer = false);

		void CheckIfProgressUpdatesRequired();

		void DisableProgressChecking();

		void SetCurrentDevice(AudioDevice device, bool force);
	}
}
