using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection;

/// <summary>
/// Decides when instrument detection is complete enough to stop scanning.
/// </summary>
public interface IDetectionMonitor
{
    /// <summary>
    /// Evaluates whether active detection should be canceled.
    /// </summary>
    /// <param name="detectedInstruments">Instruments detected so far.</param>
    /// <returns><c>true</c> if detection at least one pair or condition to cancel detection is detected; otherwise <c>false</c>.</returns>
    bool ShouldCancelDetection(IEnumerable<InstrumentsGroup> detectedInstruments);

    /// <summary>
    /// Finds the first complete instruments group, i.e. both left and right instruments are attached or detached.
    /// </summary>
    /// <param name="detectedInstruments">Instruments to return only complete pair from.</param>
    /// <returns>Complete instruments group or <see cref="InstrumentsGroup.Empty"/> in case there was no complete pair found.</returns>
    InstrumentsGroup FindCompletePair(IEnumerable<InstrumentsGroup> detectedInstruments);
}
