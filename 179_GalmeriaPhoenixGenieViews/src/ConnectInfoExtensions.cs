/*
 * Maps a connection record, the caller's session id and the temporary session manager's ownership
 * data to a single ConnectStatus for display. Both extension methods return NoSession for a null
 * record. Both also return FitError when the instrument is fully connected and the caller's
 * session owns the medium connection but is not the first active session among the friendly
 * owners. ConnectInfoToConnectStatus also takes the previously shown status, so a clean connection
 * after a problem can be reported differently. Reading temporarySessionManager.Value creates the
 * manager on first use.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using InstrumentPersistenceStatus = Galmeria.Phoenix.BusinessLogic.InstrumentPersistenceStatus; // built once, in 202 (212's copy compiled out)
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieCustomControls;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieViews;

internal static class ConnectInfoExtensions
{
	internal static ConnectStatus ConnectInfoToConnectStatusOld(this ConnectInfo connectInfo, string sessionId, IEnumerable<TemporarySessionOwner> friendlyTemporarySessionOwners, Lazy<ITemporarySessionManager> temporarySessionManager)
	{
			if (connectInfo == null)
			{
				return ConnectStatus.NoSession;
			}

		// Read once and reused by the ownership check and the branch below it.
		string sessionOwner = temporarySessionManager.Value.SessionThatOwnsMediumConnection;
			if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.Connected &&
				connectInfo.PersistenceStatus == InstrumentPersistenceStatus.Connected 
				&& sessionOwner == sessionId && sessionOwner != temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners)
				)
			{
				return ConnectStatus.FitError;
			}

			// Every result from here on requires the caller's session to own the medium
			// connection; any other owner gives OtherOnline.
			if (sessionOwner == sessionId)
			{
				if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.Connected)
				{
					switch (connectInfo.PersistenceStatus)
					{
						case InstrumentPersistenceStatus.Connected:
							return ConnectStatus.FittingOnline;
						case InstrumentPersistenceStatus.SoftwareMatch:
							return ConnectStatus.FitError;
						case InstrumentPersistenceStatus.SoftwareMismatch:
							return ConnectStatus.FitIDMismatch;
						case InstrumentPersistenceStatus.Unknown:
							return ConnectStatus.FitError;
						default:
							return ConnectStatus.OtherOnline;
					}
				}
				else if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.FromBatch)
				{
					return ConnectStatus.FitIDMismatch;
				}
				return ConnectStatus.NoSession;
			}
		return ConnectStatus.OtherOnline;
	}

	internal static ConnectStatus ConnectInfoToConnectStatus(this ConnectInfo connectInfo, string sessionId, IEnumerable<TemporarySessionOwner> friendlyTemporarySessionOwners, Lazy<ITemporarySessionManager> temporarySessionManager,
		ConnectStatus previousStatus)
	{
		if (connectInfo == null)
		{
			return ConnectStatus.NoSession;
		}
		// The connection-status checks run in this order and return early, so ownership is only
		// consulted for Connected.
		if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.FromBatch)
		{
		 return ConnectStatus.FitFromBatch;
		}
		if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.ConnectFailed)
		{
			return ConnectStatus.NoSession;
		}
		if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.SimulationConnected)
		{
			return ConnectStatus.SimulationConnected;
		}

		if (connectInfo.ConnectionStatus == InstrumentConnectionStatus.Connected)
		{
			string sessionOwner = temporarySessionManager.Value.SessionThatOwnsMediumConnection;
			// Both manager lookups run only for Connected records, after the cheaper status
			// checks.
			if (
				sessionOwner == sessionId && sessionOwner != temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners)
				&& connectInfo.PersistenceStatus ==  InstrumentPersistenceStatus.Connected)
			{
				return ConnectStatus.FitError;
			}

			// Unlike ConnectInfoToConnectStatusOld, this switch does not require the caller's
			// session to own the connection.
			switch (connectInfo.PersistenceStatus)
			{
				case InstrumentPersistenceStatus.Connected:
					// Example: with persistence Connected, no ownership conflict and
					// previousStatus FitError, the result is OnlineAfterFitWithIssues instead of
					// FittingOnline.
					if (previousStatus == ConnectStatus.FitIDMismatch || previousStatus == ConnectStatus.FitError)
					{
						return ConnectStatus.OnlineAfterFitWithIssues;
					}
					return ConnectStatus.FittingOnline;
				case InstrumentPersistenceStatus.SoftwareMatch:
					return ConnectStatus.FitError;
				case InstrumentPersistenceStatus.SoftwareMismatch:
					return ConnectStatus.FitIDMismatch;
				case InstrumentPersistenceStatus.Unknown:
					return ConnectStatus.FitError;
			}
		}

		// Reached for Connected records whose persistence status matches no case above, and for
		// any other connection status.
		return ConnectStatus.OtherOnline;

	}
}
