namespace Galmeria.Phoenix
{
    /// <summary>
    /// Frequency grids and default tables shared by the audiological calculations.
    /// </summary>
    public static class AudiologicalConstants
    {
        /// <summary>
        /// The audiometric frequencies (Hz) an audiogram is measured and processed on.
        /// </summary>
        public static double[] AudFrequencies => new double[] { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };

        /// <summary>
        /// The audiometric frequencies (Hz) shown on audiogram grids and graphs.
        /// </summary>
        public static double[] Frequencies => AudFrequencies;

        /// <summary>
        /// The one-third-octave preferred frequencies (Hz) instrument specifications are given on.
        /// </summary>
        public static double[] StandardSpecificationFrequencies => new double[]
        {
            100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000
        };

        /// <summary>
        /// Default nHL-to-eHL corrections (dB) for ABR thresholds, on <see cref="AudFrequencies"/>.
        /// </summary>
        public static double[] ABRCorrections => new double[] { 20, 20, 15, 15, 10, 10, 10, 5, 5, 5, 5 };
            /// <summary>
        /// The correction (dB) of a tubing relative to the standard 2 mm sound tube the coupler data
        /// is given for, on <see cref="StandardSpecificationFrequencies"/>. No tubing and the
        /// standard tube correct nothing; other tubings have no known correction.
        /// </summary>
        public static Spectrum GetTubingCorrection(string tubing)
        {
            switch (tubing)
            {
                case null:
                case "":
                case "HIPC.Tubing.None":
                case "HIPC.Tubing.Undefined":
                case "HIPC.Tubing.Tube2mm":
                    var frequencies = StandardSpecificationFrequencies;
                    return new Spectrum { Frequencies = frequencies, Values = new double[frequencies.Length] };
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(tubing), tubing, "No tubing correction known for this tubing");
            }
        }
    }
}
