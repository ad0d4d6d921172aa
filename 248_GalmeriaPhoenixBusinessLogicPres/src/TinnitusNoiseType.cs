namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// The kinds of noise a tinnitus sound generator can produce.
    /// </summary>
    public enum TinnitusNoiseType
    {
        /// <summary>
        /// The enum keeps its declared order, and Shaped is the default value.
        /// </summary>
        Shaped,
        White,
        Pink,
        Red,
        // Names callers use
        None,
    }
}
