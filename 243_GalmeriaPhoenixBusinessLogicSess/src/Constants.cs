namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// Kinds of acoustic parts of a hearing instrument.
    /// </summary>
    public enum AcousticType
    {
        Hook,
        /// <summary>
        /// Earpiece
        /// </summary>
        Earpiece,
        /// <summary>
        /// Tubing
        /// </summary>
        Tubing,
        /// <summary>
        /// Vent
        /// </summary>
        Vent,
        /// <summary>
        /// Speaker Unit
        /// </summary>
        SpeakerUnit
    }
    /// <summary>
    /// Bump DataFormatVersion whenever the Data.phx layout changes, since saved files carry this
    /// number.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// This is the Version Number of Data.phx file
        /// </summary>
        public const int DataFormatVersion = 300;
    }
}
