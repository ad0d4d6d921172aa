namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Represents the possible states of a background operation.
    /// </summary>
    internal enum BackgroundOperationState
    {
        /// <summary>
        /// There is no background operation queued or executing.
        /// </summary>
        None,

        /// <summary>
        /// Background operation is pending - but not yet executing.
        /// </summary>
        Pending,

        /// <summary>
        /// Background operation is currently executing.
        /// </summary>
        InProgress,

        /// <summary>
        /// Background operation completed.
        /// </summary>
        Completed,

        /// <summary>
        /// Background operation was stopped.
        /// </summary>
        Stopped,
    }
}
