/*
 * Extension methods that answer questions about the left and right connection statuses held in an
 * ISessionState. They check whether all or any sides are in a status, list the selected
 * instruments whose side status matches, and map an instrument, side or port to its status. Status
 * checks with Is match derived types, while the "Exactly" variants compare the runtime type alone.
 * Most helpers go through CheckStatusesMeet or GetHisWithStatusByCondition, so changing their null
 * handling changes many callers.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public static class ConnectionStateExtensions
{
    /// <summary>
    /// True when either side moved into T. For example, with old left Disconnected and new left
    /// Connected, T = ConnectedStatus gives true whatever the right side does. A null Old counts as
    /// "not T" on both sides.
    /// </summary>
    public static bool DetectChangeTo<T>(this (ISessionState? Old, ISessionState New) pairedStatus) where T : ConnectionStatus
    {
        // If the left side did not change into T, the result rests on the right side alone;
        // otherwise it is true at once.
        return pairedStatus.Old?.LeftConnectionStatus is T || pairedStatus.New?.LeftConnectionStatus is not T ? pairedStatus.Old?.RightConnectionStatus is not T && pairedStatus.New?.RightConnectionStatus is T : true;
    }

    /// <summary>
    /// Any side other than Left, including Unknown, reads the right status.
    /// </summary>
    public static ConnectionStatus? GetStatusForHi(this ISessionState sessionState, IHearingInstrument hearingInstrument) => hearingInstrument.Side != Side.Left ? sessionState.RightConnectionStatus : sessionState.LeftConnectionStatus;

    /// <summary>
    /// Same mapping as GetStatusForHi: any side other than Left reads the right status.
    /// </summary>
    public static ConnectionStatus? GetStatusForSide(this ISessionState sessionState, Side side) => side != Side.Left ? sessionState.RightConnectionStatus : sessionState.LeftConnectionStatus;

    public static ConnectionStatus? GetStatusForPort(this ISessionState sessionState, string port)
    {
        // Only Unknown yields null; any other side is passed to GetStatusForSide, so a non-left
        // side reads the right status.
        return sessionState.SelectedHearingInstruments.GetSideByPort(port) == Side.Unknown ? null : sessionState.GetStatusForSide(sessionState.SelectedHearingInstruments.GetSideByPort(port));
    }

    public static bool AllInstrumentsConnected(this ISessionState session) => AllInstrumentsStatusMeet(session, status => Is<ConnectedStatus>(status));

    public static bool AllInstrumentsActivated(this ISessionState session) => AllInstrumentsStatusMeet(session, status => Is<ActivatedStatus>(status));

    public static bool AllInstrumentsDisconnected(this ISessionState session) => AllInstrumentsStatusMeet(session, status => Is<DisconnectedStatus>(status));

    public static bool AllInstrumentsConnectedOrIncompleteUpdate(this ISessionState state) => AllInstrumentsStatusMeet(state, status => IsConnectedOrIncompleteUpdate(status));

    /// <summary>
    /// Needs a binaural session as well, so a single activated instrument gives false here even
    /// when AllInstrumentsActivated is true.
    /// </summary>
    public static bool BothInstrumentsActivated(this ISessionState sessionState) => sessionState.IsBinaural() && sessionState.AllInstrumentsActivated();

    /// <summary>
    /// Compares the runtime type exactly, so a subclass of T gives false, and a null status gives
    /// false.
    /// </summary>
    public static bool IsStatusExactly<T>(this ConnectionStatus? status) where T : ConnectionStatus => status?.GetType() == typeof(T);

    public static bool Is<T>(this ConnectionStatus? status) where T : ConnectionStatus => status is T;

    public static bool IsConnectedOrIncompleteUpdate(this ConnectionStatus? status) => status.Is<ConnectedStatus>() || status.Is<FwUpdateUnfinished>();

    /// <summary>
    /// A null status on either side never matches.
    /// </summary>
    public static bool AnyStatusIsExactly(this ISessionState state, Type type) => state.LeftConnectionStatus?.GetType() == type || state.RightConnectionStatus?.GetType() == type;

    /// <summary>
    /// True when any side's status is exactly one of the given types.
    /// </summary>
    public static bool AnyStatusIsExactly(this ISessionState state, Type[] types) => Array.Exists(types, type => state.AnyStatusIsExactly(type));

    /// <summary>
    /// Unlike AnyStatusIsExactly, this also matches types derived from T.
    /// </summary>
    public static bool AnyStatusIs<T>(this ISessionState state) where T : ConnectionStatus => state.LeftConnectionStatus is T || state.RightConnectionStatus is T;

    public static IReadOnlyCollection<IHearingInstrument> GetInstruments(this ISessionState session) => session.SelectedHearingInstruments.GetHearingInstruments();

    public static IReadOnlyCollection<IHearingInstrument> GetConnectedInstruments(this ISessionState session) => GetInstrumentsWith<ConnectedStatus>(session);

    public static IReadOnlyCollection<IHearingInstrument> GetDisconnectedInstruments(this ISessionState session) => GetInstrumentsWith<DisconnectedStatus>(session);

    public static IReadOnlyCollection<IHearingInstrument> GetActivatedInstruments(this ISessionState session) => GetInstrumentsWith<ActivatedStatus>(session);

    public static IReadOnlyCollection<IHearingInstrument> GetActivatedNotInChargerInstruments(this ISessionState session)
    {
        // Uses an exact type match, so instruments whose status is a subclass of ActivatedStatus
        // are left out.
        return session.GetHisWithStatusByCondition(status => status.IsStatusExactly<ActivatedStatus>());
    }

    public static IReadOnlyCollection<IHearingInstrument> GetUnfinishedFittingInstruments(this ISessionState session) => GetInstrumentsWith<IncompleteFitting>(session);

    public static bool IsHearingInstrumentConnected(this ISessionState session, string port) => IsHiStatus<ConnectedStatus>(session, port);

    /// <summary>
    /// The predicate may receive a null status. A missing instrument on a side is skipped before
    /// the predicate runs. The result lists left first, then right.
    /// </summary>
    public static IReadOnlyCollection<IHearingInstrument> GetHisWithStatusByCondition(this ISessionState session, Predicate<ConnectionStatus?> predicate)
    {
        var hearingInstrumentList = new List<IHearingInstrument>();
        var left = session.SelectedHearingInstruments.Left;
        if (left != null && predicate(session.LeftConnectionStatus))
            hearingInstrumentList.Add(left);
        var right = session.SelectedHearingInstruments.Right;
        if (right != null && predicate(session.RightConnectionStatus))
            hearingInstrumentList.Add(right);
        return hearingInstrumentList;
    }

    /// <summary>
    /// Prefers the left status; the right one is returned only when the left is not a T.
    /// </summary>
    public static T? GetAnyStatus<T>(this ISessionState sessionState) where T : ConnectionStatus => sessionState.LeftConnectionStatus as T ?? sessionState.RightConnectionStatus as T;

    /// <summary>
    /// A side with a null status counts as meeting the condition, so a session with only a left
    /// status passes on that side alone. With both statuses null the result is false.
    /// </summary>
    public static bool AllInstrumentsStatusMeet(this ISessionState state, Predicate<ConnectionStatus> condition)
    {
        (bool, bool) statusesMeet = CheckStatusesMeet(state, condition);
        return statusesMeet.Item1 && statusesMeet.Item2;
    }

    public static bool AnyInstrumentsStatusMeet(this ISessionState state, Predicate<ConnectionStatus> condition)
    {
        (bool, bool) statusesMeet = CheckStatusesMeet(state, condition);
        return statusesMeet.Item1 || statusesMeet.Item2;
    }

    /// <summary>
    /// Applies an exact type match on each side and also requires a binaural session.
    /// </summary>
    public static bool BothInstrumentsStatusExactly<T>(this ISessionState sessionState) where T : ConnectionStatus => sessionState.IsBinaural() && sessionState.AllInstrumentsStatusMeet(status => status.IsStatusExactly<T>());

    private static (bool locallyMeetCondition, bool locallyMeetConditionR) CheckStatusesMeet(this ISessionState state, Predicate<ConnectionStatus> condition)
    {
        // Both null gives (false, false). Otherwise each side is true when its status is null or
        // satisfies the condition; the condition never sees null.
        return state.LeftConnectionStatus == null && state.RightConnectionStatus == null ? new ValueTuple<bool, bool>(false, false) : new ValueTuple<bool, bool>(state.LeftConnectionStatus == null || condition(state.LeftConnectionStatus), state.RightConnectionStatus == null || condition(state.RightConnectionStatus));
    }

    private static IReadOnlyCollection<IHearingInstrument> GetInstrumentsWith<T>(this ISessionState sessionState) where T : ConnectionStatus => GetHisWithStatusByCondition(sessionState, status => status.Is<T>());

    private static bool IsHiStatus<T>(this ISessionState session, string port) where T : ConnectionStatus
    {
        // The left port is matched first. A port matching neither instrument gives false, and so
        // does a missing instrument, since its Port is then null.
        return port.Equals(session.SelectedHearingInstruments.Left?.Port) ? session.LeftConnectionStatus.Is<T>() : port.Equals(session.SelectedHearingInstruments.Right?.Port) && session.RightConnectionStatus.Is<T>();
    }
}
