/*
 * Extension helpers that read an InstrumentsGroup's Left and Right slots, either of which may be
 * null. Listing, counting, port lookup and state checks skip an empty side rather than failing on
 * it. Where one instrument must stand for the pair, as in protocol choice and the single selected
 * instrument, the left one is preferred over the right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

public static class InstrumentsGroupExtensions
{
    /// <summary>
    /// Thresholds for choosing UTL; meeting either one is enough, so an instrument stays on GATT
    /// only when both versions fall short.
    /// </summary>
    private static readonly Version NewUtlHdGenerationVersion = new(5, 4);
    private static readonly Version NewUtlPrimaryAppVersion = new(4, 0);

    public static IReadOnlyCollection<IHearingInstrument> GetHearingInstruments(this InstrumentsGroup selection)
    {
        // Left is always added before Right, so callers such as GetHiPorts see a left-then-right
        // order; empty slots give a shorter, possibly empty, list.
        var collection = new List<IHearingInstrument>();
        if (selection.Left != null)
        {
            collection.Add(selection.Left);
        }

        if (selection.Right != null)
        {
            collection.Add(selection.Right);
        }

        return collection;
    }

    /// <summary>
    /// Returns UTL protocol to use for hearing instrument group or null if there is no hearing instrument in the group
    /// </summary>
    public static HearingAidProtocol? GetHearingAidProtocol(this InstrumentsGroup instrumentsGroup)
    {
        // One instrument's firmware decides for the whole group: the left when present, else the
        // right.
        var hearingInstrument = GetAvailableFirstHearingInstrument(instrumentsGroup);
        if (hearingInstrument == null)
        {
            return null;
        }

        // UTL is chosen if either threshold is met, e.g. generation 5.3 with primary app 4.1
        // still gives UTL; older instruments are reached through GATT. A missing generation version
        // alone falls back to the app version check.
        var useNewProtocol = hearingInstrument.FirmwareData.HdGenerationVersion != null &&
                             hearingInstrument.FirmwareData.HdGenerationVersion >= NewUtlHdGenerationVersion;
        var useNewAppProtocol = hearingInstrument.FirmwareData.PrimaryAppVersion >= NewUtlPrimaryAppVersion;
        return (useNewProtocol || useNewAppProtocol ) ? HearingAidProtocol.UTL : HearingAidProtocol.GATT;
    }

    public static int GetHiQuantity(this InstrumentsGroup instrumentsGroup)
    {
        if (!instrumentsGroup.HasAnyHi)
        {
            return 0;
        }
        
        // Reached only when the group has an instrument, so one empty side means exactly one.
        if (instrumentsGroup.Left == null || instrumentsGroup.Right == null)
        {
            return 1;
        }

        return 2;
    }

    public static Side GetSideByPort(this InstrumentsGroup instrumentsGroup, string port)
    {
        // Left is checked first, so if both sides report the same port the result is Left.
        if (instrumentsGroup.Left?.Port == port) return Side.Left;
        if (instrumentsGroup.Right?.Port == port) return Side.Right;
        return Side.Unknown;
    }

    public static IHearingInstrument GetHiByPort(this InstrumentsGroup instrumentsGroup, string port)
    {
        if (instrumentsGroup.Left?.Port == port) return instrumentsGroup.Left;
        if (instrumentsGroup.Right?.Port == port) return instrumentsGroup.Right;
        return null;
    }

    public static string[] GetHiPorts(this InstrumentsGroup instrumentsGroup)
    {
        return instrumentsGroup.GetHearingInstruments().Select(hi => hi.Port).ToArray();
    }

    public static IHearingInstrument GetSingleSelectedInstrument(this ISessionState sessionState)
    {
        return GetAvailableFirstHearingInstrument(sessionState.SelectedHearingInstruments);
    }

    private static IHearingInstrument GetAvailableFirstHearingInstrument(InstrumentsGroup instrumentsGroup)
    {
        // Left takes precedence; the result is null only when both slots are empty.
        return instrumentsGroup.Left ?? instrumentsGroup.Right;
    }

    /// <summary>
    /// Check if the group has both Left and Right instruments, or a single instrument that has no companion.
    /// </summary>
    public static bool IsGroupComplete(this InstrumentsGroup instrumentGroup)
    {
        // Arm order matters: the both-empty case comes first, so each single-null arm can call
        // HasCompanion on the other side safely. A lone instrument with a companion means its
        // partner is still missing.
        return instrumentGroup switch
        {
            { Left: null, Right: null } => false,
            { Left: null } => !instrumentGroup.Right.HasCompanion(),
            { Right: null } => !instrumentGroup.Left.HasCompanion(),
            _ => true
        };
    }
    public static bool AnyInstrumentIncomplete(this InstrumentsGroup group)
    {
        // An empty side yields null, which never equals Incomplete, so it does not count.
        return group.Left?.FittingState == FittingState.Incomplete || group.Right?.FittingState == FittingState.Incomplete;
    }

    public static bool IsAnyHearingInstrumentsInUnupdatedState(this InstrumentsGroup instrumentsGroup)
    {
        // A missing side counts as false, so an empty group returns false.
        return (instrumentsGroup.Left?.IsInUpdateState() ?? false) || (instrumentsGroup.Right?.IsInUpdateState() ?? false);
    }
}
