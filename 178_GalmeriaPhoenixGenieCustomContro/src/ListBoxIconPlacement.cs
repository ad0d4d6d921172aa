namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// This enumerator defines the list box icon placement types
    /// </summary>
    public enum ListBoxIconPlacement
    {
        /// <summary>
        /// Not set
        /// </summary>
        None,
        /// <summary>
        /// Icon will be placed at left
        /// </summary>
        Left,
        /// <summary>
        /// Icon will be placed at right
        /// </summary>
        Right
    }
}
