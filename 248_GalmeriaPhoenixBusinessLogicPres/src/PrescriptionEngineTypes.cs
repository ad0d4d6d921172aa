// Own code: types the prescription engine's files use that no part holds, written from their callers.
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Frequency lowering setting: the edge-frequency flag and the configuration value prescribed for it.
    /// </summary>
    public class FrequencyLoweringControl
    {
        public FrequencyLoweringControl(int edgeFrequency, int configuration)
        {
            EdgeFrequency = edgeFrequency;
            Configuration = configuration;
        }

        public int EdgeFrequency { get; }

        public int Configuration { get; }
    }

    /// <summary>
    /// The prescribed Gain unit, copied so its matrix accessors can be used.
    /// </summary>
    public class GainUnitPrescribedStep : ProdRegsUnit
    {
    }
}

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Inputs of the volume control reserve-gain limits: the legalizer's maximum gain, the soft gain and the vent
    /// compensations per fitting band, and the instrument.
    /// </summary>
    public class VolumeControlLimitsArguments
    {
        public double[] MaxGainLimit { get; set; }
        public double[] SoftGain { get; set; }
        public double[] LinearVentCompensation { get; set; }
        public double[] NonLinearVentCompensation { get; set; }
        public HipcConfiguration HipcConfiguration { get; set; }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    using Galmeria.Phoenix.ApplicationService.LoggingService;

    /// <summary>
    /// Common part of the vent size calculators: the vent size an ear can take from its low-frequency gain.
    /// </summary>
    internal abstract class VentSizeCalculatorBase
    {
        protected VentSizeCalculatorBase(IQueryConstantsModel constantsModel, ILogging logging)
        {
            ConstantsModel = constantsModel;
            Logging = logging;
        }

        public abstract IReadOnlyList<string> FittingRationale { get; }

        protected IQueryConstantsModel ConstantsModel { get; }

        protected ILogging Logging { get; }

        /// <summary>
        /// The low-frequency gain the ear does not need (full-on insertion gain of the lowest band plus the
        /// low-frequency delta, less the personal soft gain there) may be vented away: 1 mm per 10 dB, to one decimal,
        /// never below zero.
        /// </summary>
        protected double CalculateVentSize(double[] personalSoftGain, double[] foig, double lowFrequencyDelta, StrictSide side, HipcConfiguration instrumentKey)
        {
            if (personalSoftGain == null || personalSoftGain.Length == 0 || foig == null || foig.Length == 0)
            {
                return 0.0;
            }

            var excessGain = foig[0] + lowFrequencyDelta - personalSoftGain[0];
            return Math.Round(Math.Max(0.0, excessGain) / 10.0, 1, MidpointRounding.AwayFromZero);
        }
    }
}
