using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

/// <summary>
/// Extensions for interacting with the <see cref="ISessionState"/> object.
/// </summary>
public static class SessionStateExtensions
{
    /// <summary>
    /// Checks if the session state contain binaural HIs.
    /// </summary>
    /// <returns>True if the selected HearingInstruments contain two HIs.</returns>
    public static bool IsBinaural(this ISessionState sessionState)
        => sessionState.SelectedHearingInstruments.GetHiQuantity() == 2;

    /// <summary>
    /// Checks if the selected HIs are of the Darwin generation or a later one: the generation reached through UTL.
    /// </summary>
    /// <returns>True if the selected HearingInstruments speak UTL; false for older (GATT) ones or none.</returns>
    public static bool HasDarwinOrHigherInstruments(this ISessionState sessionState)
        => sessionState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.UTL;

    /// <summary>
    /// Verify if any paired HearingInstrument is available in the HearingInstrumentGroup.
    /// </summary>
    /// <param name="sessionState">Session state including HearingInstrumentGroup where at least one has
    /// paired with.</param>
    /// <returns>True if any paired HearingInstrument is available.</returns>
    public static bool HasPairedHi(this ISessionState sessionState)
        => sessionState.SelectedHearingInstruments.HasAnyHi;

    /// <summary>
    /// Determines the HearingInstrument based on selected <see cref="Side"/> in <see cref="ISessionState"/>.
    /// </summary>
    /// <param name="state">State to check left and right side HearingInstruments.</param>
    /// <param name="side">Side of the target HearingInstrument.</param>
    /// <returns>The HearingInstrument on the selected <paramref name="side"/>.
    /// Or null if none available.</returns>
    public static IHearingInstrument? GetHiBySide(this ISessionState state, Side side)
        => side == Side.Left ? state.SelectedHearingInstruments.Left : state.SelectedHearingInstruments.Right;

    /// <summary>
    /// Run a command on all HI's simultaneously.
    /// </summary>
    /// <param name="sessionState">Session state, containing HI's to run the command on.</param>
    /// <param name="operation">Command to be run on all the HI's.</param>
    /// <returns>Task to be awaited.</returns>
    public static Task ExecuteParallelOnAllInstruments(this ISessionState sessionState,
        Func<string, IHearingInstrument, Task> operation)
    {
        // The session id is read at each call of the operation, not captured here, so every
        // instrument is given whatever id the state holds at that moment.
        var instruments = sessionState.GetInstruments();
        return instruments.ForEachParallelAsync(hi => operation(sessionState.SessionId, hi));
    }

    /// <summary>
    /// Run a command on all HI's simultaneously.
    /// </summary>
    /// <param name="sessionState">Session state containing instruments.</param>
    /// <param name="operation">Command to be run on all the instruments with a return value.</param>
    /// <typeparam name="T">Task's return value type.</typeparam>
    /// <returns>Synchronised values from the operations.</returns>
    public static Task<T[]> ExecuteParallelOnAllInstruments<T>(this ISessionState sessionState,
        Func<string, IHearingInstrument, Task<T>> operation)
    {
        // The array holds one result per instrument returned by GetInstruments.
        var instruments = sessionState.GetInstruments();
        return instruments.ForEachParallelAsync(hi => operation(sessionState.SessionId, hi));
    }

    /// <summary>
    /// Emits previously and currently value if pairing id changes.
    /// </summary>
    /// <param name="source">Observable with new value every time session state change occurs.</param>
    /// <returns>Observable with updated pairing id.</returns>
    public static IObservable<(string?, string?)> WhenPairingIdChanges(this IObservable<ISessionState> source)
        => source.Select(state => state.PairingSessionId).PairWithPrevious()
            .Where(data => data.Item1 != null && data.Item2 != data.Item1);

    /// <summary>
    /// Retrieves HearingInstruments that are in a state where they can be connected.
    /// </summary>
    /// <param name="sessionState"></param>
    /// <param name="connectableInstruments"></param>
    /// <returns>HearingInstruments ready for connection.</returns>
    public static IEnumerable<IHearingInstrument> GetConnectableInstruments(this ISessionState sessionState,
        InstrumentsGroup connectableInstruments)
    {
        // A null session state yields an empty sequence rather than throwing. A null group is
        // handled below by the null-conditional checks, which leave out both sides.
        if (sessionState == null) return Array.Empty<IHearingInstrument>();

        var toConnect = new List<IHearingInstrument>();

        // A side is added only when an instrument is selected there, it is not already connected
        // and the group offers that side. ActivatedStatus derives from ConnectedStatus, so an
        // activated side is skipped too.
        if (sessionState.SelectedHearingInstruments.Left is { } leftHi &&
            sessionState.LeftConnectionStatus is not ConnectedStatus &&
            connectableInstruments?.Left != null)
        {
            toConnect.Add(leftHi);
        }

        // Same rule as the left side. Left is always added before right, so a binaural result is
        // ordered left, right.
        if (sessionState.SelectedHearingInstruments.Right is { } rightHi &&
            sessionState.RightConnectionStatus is not ConnectedStatus &&
            connectableInstruments?.Right != null)
        {
            toConnect.Add(rightHi);
        }

        // The list can be empty when both sides are connected or unavailable.
        return toConnect;
    }

    /// <summary>
    /// Checks if the the session state is initialized/
    /// </summary>
    /// <param name="sessionState">The session state.</param>
    /// <returns>True if the session id is not null or empty.</returns>
    public static bool IsInitialized(this ISessionState sessionState) => !string.IsNullOrEmpty(sessionState.SessionId);
}
