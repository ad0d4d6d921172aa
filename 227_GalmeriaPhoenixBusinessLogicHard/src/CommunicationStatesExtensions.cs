/*
 * Translates a hardware-layer communication-state flag set into the Phoenix flag set one bit at a
 * time. Each listed hardware flag is tested with HasFlag, and when it is present the Phoenix flag
 * of the same name is OR-ed into a nullable accumulator. Hardware bits with no listed counterpart
 * are dropped. The method returns null when none of the tested flags match.
 */
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for CommunicationStates conversion.
/// </summary>
internal static class CommunicationStatesExtensions
{
    /// <summary>
    /// Convert MPHAL enum to phoenix enum.
    /// </summary>
    /// <param name="communicationStates">MPHAL enum.</param>
    /// <returns>Phoenix enum.</returns>
    internal static CommunicationStates? ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.CommunicationStates communicationStates)
    {
        // Starting at null rather than a zero value lets the caller tell "no flag matched" apart
        // from a match. The accumulator only gains bits and never loses them, so the order of the
        // tests does not change the final set.
        CommunicationStates? result = null;

        // Each line needs the null check because the lifted | operator on a nullable enum yields
        // null when either side is null, so OR-ing into a null result would lose the flag. The
        // first match seeds the value, and later matches combine with it.
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.None)) result = result != null ? result | CommunicationStates.None : CommunicationStates.None;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Ready)) result = result != null ? result | CommunicationStates.Ready : CommunicationStates.Ready;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Busy)) result = result != null ? result | CommunicationStates.Busy : CommunicationStates.Busy;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.NotReady)) result = result != null ? result | CommunicationStates.NotReady : CommunicationStates.NotReady;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Closed)) result = result != null ? result | CommunicationStates.Closed : CommunicationStates.Closed;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Closing)) result = result != null ? result | CommunicationStates.Closing : CommunicationStates.Closing;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Faulted)) result = result != null ? result | CommunicationStates.Faulted : CommunicationStates.Faulted;
        // Example: a hardware value of Ready | Opened sets result to Ready at the Ready test, then
        // to Ready | Opened here; every other test leaves it unchanged.
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Opened)) result = result != null ? result | CommunicationStates.Opened : CommunicationStates.Opened;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Opening)) result = result != null ? result | CommunicationStates.Opening : CommunicationStates.Opening;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.FaultedModulesSkipped)) result = result != null ? result | CommunicationStates.FaultedModulesSkipped : CommunicationStates.FaultedModulesSkipped;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.Faulting)) result = result != null ? result | CommunicationStates.Faulting : CommunicationStates.Faulting;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.SimulationReady)) result = result != null ? result | CommunicationStates.SimulationReady : CommunicationStates.SimulationReady;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.OtaStarted)) result = result != null ? result | CommunicationStates.OtaStarted : CommunicationStates.OtaStarted;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.OtaFailed)) result = result != null ? result | CommunicationStates.OtaFailed : CommunicationStates.OtaFailed;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.OtaFinished)) result = result != null ? result | CommunicationStates.OtaFinished : CommunicationStates.OtaFinished;
        if (communicationStates.HasFlag(global::Syrora.MpHal.HIConnectionManager.CommunicationStates.ReadyForSessionStart)) result = result != null ? result | CommunicationStates.ReadyForSessionStart : CommunicationStates.ReadyForSessionStart;

        // HasFlag is true only when every bit of the tested flag is set, so a partial overlap with
        // a multi-bit flag adds nothing to the result.
        return result;

    }
}
