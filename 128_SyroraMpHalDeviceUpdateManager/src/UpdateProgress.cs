namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Represents the progress of the current update process
/// </summary>
public class UpdateProgress
{
    /// <summary>
    ///     Gets the total steps.
    /// </summary>
    /// <value>The total steps.</value>
    public int TotalSteps { get; }

    /// <summary>
    ///     Gets the current step.
    /// </summary>
    /// <value>The current step.</value>
    public int CurrentStep { get; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="UpdateProgress" /> class.
    /// </summary>
    /// <param name="totalSteps">The total steps.</param>
    /// <param name="currentStep">The current step.</param>
    public UpdateProgress(int totalSteps, int currentStep)
    {
        // Neither value is range-checked, so a zero total step count is possible; a percentage
        // derived as current divided by total must guard against dividing by zero. For example, 3
        // of 12 steps gives 25 percent.
        TotalSteps = totalSteps;
        CurrentStep = currentStep;
    }
}
