/*
 * Receives medium detection events and tells the UI when a detected medium's HighSpeed property
 * differs from the speed given at construction. Errors and status changes are ignored, so
 * MediumDetected is the only event that can reach the UI.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManagerInterface;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

internal class MediumSpeedDetectionCallbacks : IMediumDetectionCallbacks, ILoggable
{
    private readonly bool isHighSpeed;
    private readonly IUICallbacks uICallbacks;

    public ILogging Logging { get; private set; }

    public MediumSpeedDetectionCallbacks(bool isHighSpeed, IUICallbacks uICallbacks)
    {
        this.isHighSpeed = isHighSpeed;
        this.uICallbacks = uICallbacks;
    }

    public void DetectError(string mediumDetectionSessionId, string errorId, string message)
    {
        // Ignore
    }

    public void DetectStatusChanged(string mediumDetectionSessionId, MediumDetectStatus status)
    {
        // Ignore
    }

    public void MediumDetected(string mediumDetectionSessionId, ProgrammingMedium programmingMedium)
    {
        this.ReportCommunicationMediumSpeedChangedIfNeeded(mediumDetectionSessionId, programmingMedium);
    }

    private void ReportCommunicationMediumSpeedChangedIfNeeded(string mediumDetectionSessionId, ProgrammingMedium programmingMedium)
    {
        // Media without a HighSpeed property produce no callback; bool.Parse accepts only true or
        // false text in any letter case and throws a FormatException otherwise.
        if (programmingMedium.MediumProperties.TryGetValue("HighSpeed", out string? isHighSpeedStr))
        {
            bool mediumDetectedIsHighSpeed = bool.Parse(isHighSpeedStr);
            // The UI is told only on a mismatch: built with isHighSpeed false, a medium reporting
            // "True" raises CommunicationMediumSpeedChanged with true.
            if (this.isHighSpeed != mediumDetectedIsHighSpeed)
            {
                // The type is upper-cased before the mapping lookup, and a type that has no
                // mapping is logged as an error instead of being reported.
                string mediumType = programmingMedium.MediumType.ToUpper();
                if (MediumHelper.MediumTypeToCommunicationMediumMapping.TryGetValue(mediumType, out CommunicationMedium communicationMedium))
                {
                    this.uICallbacks.CommunicationMediumSpeedChanged(mediumDetectionSessionId, communicationMedium, mediumDetectedIsHighSpeed);
                }
                else
                {
                    this.Log().Error($"Unknown medium type: {mediumType}. Prevents communication speed change callback to UI.");
                }
            }
        }
    }
}
