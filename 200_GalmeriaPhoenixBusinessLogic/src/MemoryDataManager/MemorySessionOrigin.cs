namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    /// <summary>
    /// Value indicating the origin of a session.
    /// </summary>
    public enum MemorySessionOrigin
    {
        /// <summary>
        /// Session came from office database.
        /// </summary>
        OfficeDatabase,
        /// <summary>
        /// Session came from hearing instrument.
        /// </summary>
        HearingInstrument,
        Unknown,
        Merge,
        DataLogging = 4,
        Logging = 5,
        Download = 6
    }
}
