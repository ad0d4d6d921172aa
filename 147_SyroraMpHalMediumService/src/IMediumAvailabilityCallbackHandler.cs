namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Implemented by clients using medium detection functionality.
    /// </summary>
    public interface IMediumAvailabilityCallbackHandler
    {
        /// <summary>
        ///     Called when the availability of a medium changes
        /// </summary>
        /// <param name="medium">The medium whose availability changed</param>
        void AvailabilityChanged(ProgrammingMedium medium);
    }
}
