using Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;
using System;
namespace Syrora.OneApp.Module.WatchIntegration.Core.Program
{
		/// <summary>
		/// Watch request to turn off the remote microphone; it carries only the creation time held
		/// by the base type.
		/// </summary>
		public class DisableRemoteMicWatchIntent : WatchIntentBase
		{
				/// <summary>
				/// Creates a WatchIntent used to disable the remote mic
				/// </summary>
				/// <param name="timestamp">When this intent was created</param>
				public DisableRemoteMicWatchIntent(DateTime timestamp)
						: base(timestamp) { }
		}
}
