namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// An enum indicating kinds of changes for statistics impact tracking.
    /// </summary>
    public enum StatisitcsPropertyChangeType
    {
        /// <summary>
        /// Something was added (element in a list).
        /// </summary>
        Add,

        /// <summary>
        /// Something was removed (element in a list).
        /// </summary>
        Remove,

        /// <summary>
        /// Something was changed (something that is not a list item).
        /// </summary>
        Change
    }
}
