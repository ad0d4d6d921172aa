/*
 * Four parameterless getters that return double arrays for tinnitus prescription: standard, fit
 * and fit crossover frequencies and a fit bandwidth correction; with no instrument argument, each
 * implementation supplies its own data.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    public interface ITinnitusInstrumentsConstantsForPrescription
    {
        double[] GetStandardFrequencies();
        double[] GetFitFrequencies();
        double[] GetFitCrossoverFrequencies();
        double[] GetFitBandwidthCorrection();
    }
}
