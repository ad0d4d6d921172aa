using System;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support
{
    /// <summary>
    /// Countdown interface.
    /// </summary>
    public interface ICountdownTimer : IDisposable
    {
        /// /// <summary>
        /// Restarts the countdown.
        /// </summary>
        void Restart();

        /// /// <summary>
        /// Stops the countdown.
        /// </summary>
        void Stop();
    }
}
