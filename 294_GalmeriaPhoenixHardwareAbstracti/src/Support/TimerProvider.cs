using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Support {

    /// <summary>
    /// Provides an implementation for creating a timer that represents a countdown
    /// </summary>
    /// <seealso cref="ITimerProvider" />
    [Export(typeof(ITimerProvider), IsSingleton = false)]
    public class TimerProvider : ITimerProvider
    {
        /// <summary>
        /// Each call creates a new timer. The caller owns it and must stop and dispose it.
        /// </summary>
        public ICountdownTimer CreateCountdownTimer(int intervalMs, Action onTimerElapsed)
        {
            return new CountdownTimer(onTimerElapsed, intervalMs);
        }
    }
}
