namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Lets a handler hold back office events and later publish the latest cached one.
    /// </summary>
    public interface ILockableOfficeHandler
    {
        /// <summary>
        /// Lock asynchronous execution, to prevent invocation of handler
        /// </summary>
        void Lock();

        /// <summary>
        /// Unlock asynchronous execution
        /// </summary>
        void Unlock();

        /// <summary>
        /// Clears Noah message cache
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Process publishing of latest cached event
        /// </summary>
        void ProcessCachedEvent();

        /// <summary>
        /// Lower numbers mean higher priority, Override being 0.
        /// </summary>
        LockableOfficePriority LockableOfficePriority { get; }

        bool HasPendingHandler { get; }

        /// <summary>
        /// Query if lockable handler processes current event type
        /// </summary>
        /// <param name="officeEventType">Noah event type</param>
        /// <returns>true if its applicable; otherwise false</returns>
        bool IsApplicable(NoahEventType officeEventType);
    }
}
