namespace Galmeria.Phoenix.BusinessLogic.DeviceUpdate
{
    /// <summary>
    /// Holds current update progress of the update operation.
    /// </summary>
    public class UpdateProgress
    {
        /// <summary>
        /// Total steps that will be reported, indication of 100%.
        /// </summary>
        public int TotalSteps { get; }

        /// <summary>
        /// Current progress, from 0 to <c>TotalSteps</c>. The value bounded within.
        /// </summary>
        public int CurrentStep { get; }

        /// <summary>
        /// Constructs new instance of <see cref="UpdateProgress"/>
        /// The total steps and current steps
        /// </summary>
        /// <param name="totalSteps"></param>
        /// <param name="currentStep">should be in a range from 0 to <c>TotalSteps</c></param>
        public UpdateProgress(int totalSteps, int currentStep)
        {
            // Neither value is checked here, so CurrentStep can fall outside 0 to TotalSteps, and
            // a TotalSteps of 0 must be handled before computing a percentage.
            TotalSteps = totalSteps;
            CurrentStep = currentStep;
        }
    }
}
