/*
 * Holds the configuration keys under which instrument constants are looked up, such as the
 * bandwidth factor, crossover frequencies and A-weighting; the private constructor blocks creating
 * instances.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    internal class ConfigNames
    {
        #region Constants

        internal const string Bw3FactorKey = "ASTHI.BW3Factor";
        internal const string FitCrossOverFreqKey = "ASTHI.GainMPOInterfaceCrossoverFrequencies";
        internal const string TecKey = "ASTHI.Tec";
        internal const string AWeightingKey = "ASTHI.FrequencyWeightingA";
        #endregion

        #region constructor

        private ConfigNames()
        {
        }

        #endregion
    }
}
