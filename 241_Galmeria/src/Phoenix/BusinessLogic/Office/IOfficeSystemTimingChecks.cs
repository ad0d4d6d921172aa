using System;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Ported interface of a Office System Timing Checks.
    /// </summary>
    internal interface IOfficeSystemTimingChecks
    {
        /// <summary>
        /// Can raise noah audiogram changed.
        /// </summary>
        /// <param name="lastTimeRaised">The last time raised.</param>
        /// <returns>True if the event may be raised, false otherwise.</returns>
        bool CanRaiseNoahAudiogramChanged(DateTime lastTimeRaised);
    }
}
