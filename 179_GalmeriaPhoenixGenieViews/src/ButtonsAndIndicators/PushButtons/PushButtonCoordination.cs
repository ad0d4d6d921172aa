namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    /// <summary>
    /// Defines behavior of push button toggler
    /// </summary>
    public enum PushButtonCoordination
    {
        /// <summary>
        /// None is first, so it is the default value.
        /// </summary>
        None,
        Binaural,
        BinauralLeftOnly,
        BinauralRightOnly
    }
}
