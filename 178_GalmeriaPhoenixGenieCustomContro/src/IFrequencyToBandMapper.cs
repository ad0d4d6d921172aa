namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Maps a frequency to a band. The three results describe the same band table.
    /// </summary>
    public interface IFrequencyToBandMapper
    {
        /// <summary>
        /// Gets the band frequency associated with the given frequency.
        /// </summary>
        /// <param name="frequency">The frequency value.</param>
        /// <returns>The band frequency.</returns>
        double GetBandFrequency(double frequency);

        /// <summary>
        /// Gets the band name associated with the given frequency.
        /// </summary>
        /// <param name="frequency">The frequency value.</param>
        /// <returns>The band name.</returns>
        string GetBandName(double frequency);

        /// <summary>
        /// Gets the number of bands.
        /// </summary>
        /// <returns>The number of bands.</returns>
        int GetNrOfBands();
    }
}
