namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Enum for 'update audible settings state' HI-extension.
    /// </summary>
    public enum AudibleSettingsUpdateState
    {
        /// <summary>
        /// Not executed
        /// </summary>
        None,

        /// <summary>
        /// Executed, but not yet completed.
        /// </summary>
        Started,
        /// <summary>
        /// Execution completed (real-time access of audible settings possible).
        /// </summary>
        Completed,
    }
}
