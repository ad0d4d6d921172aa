namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Constants for configs for the tinnitus engine.
    /// <para/>
    /// Please use ConfigurationName class in .BusinessLogic.Shared whenever possible.
    /// </summary>
    internal class ConfigNames
    {
        #region Configuration names

        /// <summary>
        /// These keys are looked up per hearing-device configuration of the selected instrument, so
        /// a key must exist for every instrument the engine is used with.
        /// </summary>
        internal const string Bw3FactorKey = "ASTHI.BW3Factor";

        internal const string FitFreqKey = "ASTHI.GainMPOInterfaceCenterFrequencies";

        internal const string FitCrossOverFreqKey = "ASTHI.GainMPOInterfaceCrossoverFrequencies";

        internal const string TecKey = "ASTHI.Tec";

        internal const string AWeightingKey = "ASTHI.FrequencyWeightingA";

        #endregion

        /// <summary>
        /// Private constructor keeps this a holder of constants that is never instantiated.
        /// </summary>
        private ConfigNames()
        {
        }
    }
}
