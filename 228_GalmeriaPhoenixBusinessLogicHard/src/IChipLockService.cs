namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Collections.Generic;

    /// <summary>
    /// ChipLock service facade. Used to lock signal chip paths.
    /// </summary>
    public interface IChipLockService
    {
        /// <summary>
        /// Acquires a lock.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        void AcquireLock(string fittingSessionId, string toolKey, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Acquires a lock.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        /// <returns>True if the lock could be acquired.</returns>
        bool TryAcquireLock(string fittingSessionId, string toolKey, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Acquires a lock.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="sides">The sides.</param>
        /// <returns>True if one or more locks could be acquired.</returns>
        bool TryAcquireLock(string fittingSessionId, string toolKey, IEnumerable<Galmeria.Phoenix.StrictSide> sides);

        /// <summary>
        /// Releases the lock.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        void ReleaseLock(string fittingSessionId, string toolKey, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Tries to release lock
        /// </summary>
        /// <param name="fittingSessionId">The fitting session.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="side">The side.</param>
        /// <returns>True if the lock could be released.</returns>
        bool TryReleaseLock(string fittingSessionId, string toolKey, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Releases the lock.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session.</param>
        /// <param name="toolKey">The tool key.</param>
        /// <param name="sides">The sides.</param>
        /// <returns>True if one or more locks could be released.</returns>
        bool TryReleaseLock(string fittingSessionId, string toolKey, IEnumerable<Galmeria.Phoenix.StrictSide> sides);

        /// <summary>
        /// Determines whether [has lock] [the specified fitting session identifier].
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier.</param>
        /// <param name="side">The side.</param>
        /// <returns>True if someone has lock acquired.</returns>
        bool HasLock(string fittingSessionId, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Determine if a lock is already established from the same tool (IFM) on a client
        /// </summary>
        /// <param name="fittingSessionId">Fitting session identifier</param>
        /// <param name="side">The side</param>
        /// <param name="toolKey">The tool key (IFM)</param>
        /// <returns>True if a lock is established</returns>
        bool HasLockAcquiredByTool(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string toolKey);
    }
}
