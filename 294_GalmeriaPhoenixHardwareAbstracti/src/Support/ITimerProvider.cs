using System;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support
{
    /// <summary>
    /// Provides timers to perform timed operations.
    /// </summary>
    public interface ITimerProvider
    {
        /// <summary>
        /// Provides a countdown timer.
        /// </summary>
        ICountdownTimer CreateCountdownTimer(int interval, Action onTimerElapsed);
    }
}
