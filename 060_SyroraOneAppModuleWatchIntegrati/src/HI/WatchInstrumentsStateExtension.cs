/*
 * Builds the watch instruments state from a session's selected instruments: a side counts as
 * paired when its entry is non-null, and HasAnyHi is copied as is.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
		internal static class WatchInstrumentsStateExtension
		{
				public static WatchInstrumentsState ToWatchInstrumentsState(this ISessionState state)
				{
						return new WatchInstrumentsState(state.SelectedHearingInstruments.Left is not null, state.SelectedHearingInstruments.Right is not null, state.SelectedHearingInstruments.HasAnyHi);
				}
		}

}
