namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Contains some constants related to the calculation of a tinnitus signal.
    /// <para/>
    /// Some are placeholders for adjustable constants.
    /// </summary>
    internal class TinnitusConstants
    {
        #region Platform and product independent constants.

        /// <summary>
        /// Takes the impact on the shaping level.
        /// <para/>
        /// Due to internal noises in the hearing instrument MinLevel = 15 dB.
        /// </summary>
        public const double MinValue = -10;


        /// <summary>
        /// Minimum OutputLevel, OL, in units of dB SL.
        /// </summary>
        public const double MinLevel = 15;

        #endregion

        #region Safety limiter constants.

        // Prescription part
        // 85 dB is the max for the prescription part of the safety limiter
        // because most of our devices now have a limiter for the trimming part with a LimitdB of 
        // 90 dB. Only the Tinnitus algorithm will work with ‘AGCIO’ gain where it is possible to 
        // truly ‘disable’ the gain - The situation is different for MPO limitation, this will be 
        // enabled due to general safety aspects.

        public const double LimitdBAFFPrescription = 85;

        // Trimming part
        // At the moment we use the default setting in Product Maintenance, LimitdB = 90 dB SPLOE.
        public const double LimitdBAFFTrimming = 90;


        // Value used to limit high levels using compression ratio for AGCO used in 
        // the Gain and MPO module of PM2. The value is based on the maximum value 
        // of the IO limiter and the minimum compression gain in the MPO.
        public const double LimitdB2cc = 103.0;

        #endregion

        #region UI constants

        /// <summary>
        /// The single step size of the tinnitus volume
        /// </summary>
        // Changes to this value must be done so it also alligns from the initial value
        // of -23.4309960766185 to a stepsize string 2: -8.50000705052276.
        public const double TinnitusVolumeStepSize = 1.5;

        #endregion

        #region CDACompatibilityConstants

        /// <summary>
        /// Lower bound for shaping level values, in dB.
        /// </summary>
        public const double ShapingLevelMinProdRegsValue = -20;

        /// <summary>
        /// Upper bound for shaping level values, in dB.
        /// </summary>
        public const double ShapingLevelMaxProdRegsValue = 120;

        #endregion

        /// <summary>
        /// Private constructor keeps this class a holder of constants only.
        /// </summary>
        private TinnitusConstants()
        {
        }
    }
}
