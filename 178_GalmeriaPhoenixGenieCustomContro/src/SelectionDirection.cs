namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// The direction in which the selection moves.
    /// </summary>
    public enum SelectionDirection
    {
        /// <summary>
        /// None is the default value (0) and means no movement.
        /// </summary>
        None,
        Previous,
        Next
    }
}
