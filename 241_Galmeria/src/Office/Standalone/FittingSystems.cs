namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Fitting system enumerator.
    /// </summary>
    public enum FittingSystems
    {
        /// <summary>
        /// Unspecified.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Old Genie.
        /// </summary>
        GenieOld = 1,

        /// <summary>
        /// Genie (.NET).
        /// </summary>
        GenieSharp = 2
    }
}
