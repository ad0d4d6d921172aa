using System;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    /// <summary>
    /// Implements a time progressive state for each side separated. The order is abstracted from the implementing module.
    /// </summary>
    public interface IProgressTimers
    {
        /// <summary>
        /// Progress is reported per side through ProgressTimerEventArgs.
        /// </summary>
        event EventHandler<ProgressTimerEventArgs> InstrumentUpgradeProgressChanged;

        /// <summary>
        /// Starts the timer for the target side.
        /// </summary>
        /// <param name="side">Side.</param>
        void StartTimer(StrictSide side);

        /// <summary>
        /// Stops the timer for the target side.
        /// </summary>
        /// <param name="side">Side.</param>
        void StopTimer(StrictSide side);

        /// <summary>
        /// Stops the timers.
        /// </summary>
        void StopTimers();

        /// <summary>
        /// Pauses the timers.
        /// </summary>
        void PauseTimers();

        /// <summary>
        /// Resumes the timers.
        /// </summary>
        void ResumeTimers();
    }
}
