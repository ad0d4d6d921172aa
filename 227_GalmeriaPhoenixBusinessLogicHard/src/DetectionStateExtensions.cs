using System;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for DetectionState conversion.
/// </summary>
internal static class DetectionStateExtensions
{
    /// <summary>
    /// Convert from Phoenix enum to MPHAL enum.
    /// </summary>
    /// <param name="detectionState">Phoenix enum.</param>
    /// <returns>HAL enum.</returns>
    internal static global::Syrora.MpHal.HIConnectionManager.DetectionState? ToHalType(this DetectionState detectionState)
    {
        // The detection states and the three loop states map by name. Any other Phoenix value becomes
        // null, and the caller decides how to handle it.
        return detectionState switch
        {
            DetectionState.Started => global::Syrora.MpHal.HIConnectionManager.DetectionState.Started,
            DetectionState.Completed => global::Syrora.MpHal.HIConnectionManager.DetectionState.Completed,
            DetectionState.Aborted => global::Syrora.MpHal.HIConnectionManager.DetectionState.Aborted,
            DetectionState.NoDetectionLoopRunning => global::Syrora.MpHal.HIConnectionManager.DetectionState.NoDetectionLoopRunning,
            DetectionState.DetectionLoopRunning => global::Syrora.MpHal.HIConnectionManager.DetectionState.DetectionLoopRunning,
            DetectionState.DetectionLoopPaused => global::Syrora.MpHal.HIConnectionManager.DetectionState.DetectionLoopPaused,
            _ => null
        };
    }

    /// <summary>
    /// Convert MPHAL enum to phoenix enum.
    /// </summary>
    /// <param name="detectionState">MPHAL enum.</param>
    /// <returns>Phoenix enum.</returns>
    internal static DetectionState? ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectionState detectionState)
    {
        // This is the reverse of ToHalType and must stay in step with it; a failed detection, which
        // Phoenix has no name for, ends as aborted. An unlisted hardware-layer state becomes null
        // instead of throwing.
        return detectionState switch
        {
            global::Syrora.MpHal.HIConnectionManager.DetectionState.Started => DetectionState.Started,
            global::Syrora.MpHal.HIConnectionManager.DetectionState.Completed => DetectionState.Completed,
            global::Syrora.MpHal.HIConnectionManager.DetectionState.Aborted or
                global::Syrora.MpHal.HIConnectionManager.DetectionState.Failed => DetectionState.Aborted,
            global::Syrora.MpHal.HIConnectionManager.DetectionState.NoDetectionLoopRunning => DetectionState.NoDetectionLoopRunning,
            global::Syrora.MpHal.HIConnectionManager.DetectionState.DetectionLoopRunning => DetectionState.DetectionLoopRunning,
            global::Syrora.MpHal.HIConnectionManager.DetectionState.DetectionLoopPaused => DetectionState.DetectionLoopPaused,
            _ => null
        };
    }
}
