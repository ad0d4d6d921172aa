using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    /// <summary>
    /// Per-device constants for the limit calculations (see <see cref="LegalizerConfiguration"/>).
    /// </summary>
    public interface ILegalizerConfiguration
    {
        double[] GainMPOInterfaceCenterFrequencies { get; }
        double[] IGMaxInterfaceCenterFrequencies { get; }
        double[] StandardSpecificationFrequencies { get; }
        double[] HookCorrection { get; }
        double[] AttachmentCorrection { get; }
        double[] OutputCorrectionReceiverSpeaker { get; }
        double[][] TubingCorrection { get; }
        double[][] Tec { get; }
        double[][] Pdc { get; }
    }

    /// <summary>
    /// Legalizer constants, some of which depend on the number of fitting bands.
    /// </summary>
    internal interface ILegalizerConstants
    {
        T GetConstant<T>(string constantName, int numberOfFittingBands);
    }

    /// <summary>
    /// The constants that belong to one number of fitting bands.
    /// </summary>
    internal interface IFittingBandDependantConstants
    {
        int FittingBands { get; }

        bool TryGetConstant<T>(string constantName, out T value);
    }

    internal abstract class FittingBandDependantConstantsBase : IFittingBandDependantConstants
    {
        protected readonly Dictionary<string, object> constants = new Dictionary<string, object>();

        public abstract int FittingBands { get; }

        public bool TryGetConstant<T>(string constantName, out T value)
        {
            if (constants.TryGetValue(constantName, out object constant))
            {
                value = (T)constant;
                return true;
            }

            value = default(T);
            return false;
        }
    }

    internal interface ILegalizerGainLimitFactory
    {
        LegalizerGainLimits Create(
            HipcConfiguration instrumentId, ProgramSetup program,
            string antiFeedbackOn, string antiFeedbackMode, string antiFeedbackConfiguration,
            bool useFeedbackLimitAsMaxLimit, double[] feedbackLimitFor0DbLoopGain, bool isFeedbackLimitMeasured, Spectrum? recdd,
            double[]? prescribedFeedbackLimit, ILegalizerConfiguration legalizerConfiguration);
    }

    internal interface ILegalizerMpoLimitFactory
    {
        LegalizerMpoLimits Create(HipcConfiguration instrumentId, Spectrum recdd, double[][] fullVentCompensation);
    }

    /// <summary>
    /// The maximum gain limits on the IGMax interface bands: the feedback limit and the full-on insertion gain (FOIG).
    /// </summary>
    internal interface IMaxLimitCalculator
    {
        double[] GetFeedbackLimit(HipcConfiguration instrumentId, Spectrum? recdd, string antiFeedbackOn, string antiFeedbackMode, string antiFeedbackConfiguration, double[] feedbackLimitFor0DbLoopGain, bool isFeedbackMeasured, ILegalizerConfiguration legalizerConfiguration);

        double[] GetFoig(HipcConfiguration instrumentId, Spectrum? recdd, ILegalizerConfiguration legalizerConfiguration);
    }
}
