#region usings

using System;
using System.Collections.Generic;
using System.Linq;
using NDdc = Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic;

#endregion

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Helper class for NDdc.ConnectInfo
/// </summary>
public static class ConnectInfoHelper
{
    /// <summary>
    /// Return all connected instrument sides
    /// </summary>
    /// <returns>An array if instrument sides. May be emply if none is connected.</returns>
    public static StrictSide[] GetConnectedSides(this Sideable<NDdc.ConnectInfo> connectionInfo, ISelectionSupport selectionSupport)
    {
        return GetConnectedSides(connectionInfo, selectionSupport.HasInstrument);
    }

    /// <summary>
    /// Return all connected instrument sides
    /// </summary>
    /// <returns>An array if instrument sides. May be emply if none is connected.</returns>
    public static StrictSide[] GetConnectedSides(Sideable<NDdc.ConnectInfo> connectionInfo, Func<StrictSide,bool>  hasInstrument)
    {
        if (connectionInfo == null)
        {
            // A null input is rejected rather than treated as no connection, so callers cannot
            // mistake bad input for an empty result.
            throw new ArgumentException("Connection info can not be null.", nameof(connectionInfo));
        }

        var connectedSides = new List<StrictSide>();

        // Left is always added before Right, so the array order is fixed, e.g. both connected
        // gives [Left, Right].
        if (IsConnected(StrictSide.Left, connectionInfo, hasInstrument))
        {
            connectedSides.Add(StrictSide.Left);
        }

        if (IsConnected(StrictSide.Right, connectionInfo, hasInstrument))
        {
            connectedSides.Add(StrictSide.Right);
        }

        return connectedSides.ToArray();
    }

    /// <summary>
    /// Returns all sides that even if connected, has other issues
    /// </summary>
    /// <returns>An array if instrument sides. May be emply if none has connection issues.</returns>
    public static StrictSide[] GetSidesHavingConnection(Sideable<NDdc.ConnectInfo> connectionInfo, ISelectionSupport selectionSupport)
    {
        if (connectionInfo == null)
        {
            throw new ArgumentException("Connection info can not be null.", nameof(connectionInfo));
        }

        var sidesWithIssues = new List<StrictSide>();

        if (DetermineIfSideHasConnection(StrictSide.Left, connectionInfo, selectionSupport))
        {
            sidesWithIssues.Add(StrictSide.Left);
        }

        if (DetermineIfSideHasConnection(StrictSide.Right, connectionInfo, selectionSupport))
        {
            sidesWithIssues.Add(StrictSide.Right);
        }

        return sidesWithIssues.ToArray();
    }

    /// <summary>
    /// ConnectionChange MT has no state change event.
    /// I.e. the conn info hasn't changed to disconnected even when a connected instrument has been removed.
    /// We need to poll fast to detect when a instrument has been removed.
    /// </summary>
    public static StrictSide[] GetSidesThatGotDisconnected(Sideable<NDdc.ConnectInfo> connectionInfo, StrictSide[] connectedSides) 
    {
        // No null guard here; connectionInfo and connectedSides must not be null.
        var disconnectedSides = new List<StrictSide>();
        // A side is reported only if it was in connectedSides before and now reads NotConnected. A
        // null side value does not count, because its status compares as null rather than
        // NotConnected.
        if (connectionInfo.Left?.ConnectionStatus == InstrumentConnectionStatus.NotConnected && connectedSides.Contains(StrictSide.Left))
        {
            disconnectedSides.Add(StrictSide.Left);
        }

        if (connectionInfo.Right?.ConnectionStatus == InstrumentConnectionStatus.NotConnected && connectedSides.Contains(StrictSide.Right))
        {
            disconnectedSides.Add(StrictSide.Right);
        }

        return disconnectedSides.ToArray();
    }

    private static bool IsConnected(StrictSide side, Sideable<NDdc.ConnectInfo> info, Func<StrictSide,bool>  hasInstrument)
    {
        // A side counts as connected only if an instrument is selected for it and its status is
        // Ok; an Ok status for a side without a selected instrument is ignored.
        return hasInstrument(side) && info.IsInStatus(side, InstrumentConnectionStatus.Ok);
    }

    private static bool DetermineIfSideHasConnection(StrictSide side, Sideable<NDdc.ConnectInfo> info, ISelectionSupport selectionSupport)
    {
        // Unlike IsConnected, CommunicationFailed also counts, so a side that is reachable but in
        // conflict is kept. HasSide is checked first, so a missing side is never reported.
        return selectionSupport.HasInstrument(side) && info.HasSide(side) &&
               (info.IsInStatus(side, InstrumentConnectionStatus.Ok) || info.IsInStatus(side, InstrumentConnectionStatus.CommunicationFailed));
    }
}
