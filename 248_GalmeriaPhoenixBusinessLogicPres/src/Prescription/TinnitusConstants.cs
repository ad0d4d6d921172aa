namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    /// <summary>
    /// Static holder for tinnitus noise constants; levels are in dB and frequencies in Hz.
    /// </summary>
    internal class TinnitusConstants
    {
        public const double SmoothingRefFreq = 1000.0;
        public const double MinValue = -10;
        public const double HighFrequencyLimitingFrequency = 2000; //>= 2000.1Hz -> limiting
        public const double HighFrequencyLimit = 65;
        public const double ShapedNoiseOffset = 3.0;
        public const double FreqMin = 100.0;
        public const double FreqMax = 10000.0;
        public const double ColorNoiseOffset = 0.0;
        public const double WhiteToPinkOffset = 13.0;
        public const double WhiteToRedOffset = 20.0;
        public const double MinLevel = 15;
        public const double LFBorder = 500.0; //below this frequency, level will be reduced (RTR HA)
        public const double HeadroomUcl = 10.0; //minimum difference between UCL and tinnitus spectrum level
        public const double HFBorder = 7500.0; //above this frequency, level will be reduced (RTR HA)
        public const double HighFrequencyRollOff = -14.4; //db/oct
        public const double PinkNoiseRollOff = -3.0;
        public const double RedNoiseRollOff = -6.0;
        public const double MinLeveldBA2CC = 30.0;
        public const double LimitdBAFFPrescription = 85.0;
        public const double MaxLeveldBSPL2CC = 95.0;
        public const double TinnitusVolumeStepSize = 1.5;
        public const double ShapingLevelMinProdRegsValue = -20.0;
        public const double ShapingLevelMaxProdRegsValue = 120.0;

        #region private static fields with getters

        /// <summary>
        /// One allowed step per pair of neighbouring fitting bands, used as maxDeviation for
        /// ReduceLevelVariation, which requires values.Length - 1 entries.
        /// </summary>
        public static double[] MaxDeviationShaped { get; } = { 5, 10, 10, 10, 15, 20, 20, 20, 20, 20 }; //length = fitting center frequencies count - 1, first item corresponds to the first and second channels
        /// <summary>
        /// 24 entries, one per 24-band channel; 16 are true, so it selects a 16-band subset.
        /// </summary>
        public static readonly bool[] Mask24To16 = {
            true, true, true, true, true, true, true, true, false, true, false, true,
            false, true, false, true, false, true, false, true, false, true, false, true
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Private constructor so the class serves only as a constant holder.
        /// </summary>
        private TinnitusConstants()
        {
        }

        #endregion
    }
}
