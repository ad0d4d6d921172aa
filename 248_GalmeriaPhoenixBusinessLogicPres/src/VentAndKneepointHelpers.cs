// Own code: the kneepoint, soft-gain and vent-size-calculator providers the prescription units import and
// nothing implemented, written from their callers.
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// The four kneepoint rows (soft, medium, loud, very loud) of a prescribed gain unit: KP, then KpMedium, KpLoud and
    /// KpVeryLoud where the unit has KpMedium (the end-step gain prescription writes them there), else the
    /// KneePointLevels constant's medium, loud and very loud rows.
    /// </summary>
    [Export(typeof(IKneepointLevelsProvider), IsSingleton = true)]
    internal sealed class KneepointLevelsProvider : IKneepointLevelsProvider
    {
        private readonly IQueryConstantsModel constantsModel;

        [ImportingConstructor]
        public KneepointLevelsProvider(IQueryConstantsModel constantsModel)
        {
            this.constantsModel = constantsModel;
        }

        public double[][] GetKPLevels(IPrescribeContext prescribeContext, ProdRegsUnit gainUnit)
        {
            double[] Levels(string name) => gainUnit.VectorDouble?.FirstOrDefault(vector => vector.Name == name)?.Value;
            var levels = Levels("KpMedium") != null
                ? new[] { "KpMedium", "KpLoud", "KpVeryLoud" }.Select(Levels)
                : prescribeContext.KneepointsConstant(constantsModel, prescribeContext.InstrumentKey()).Skip(1).Take(3);
            return levels.Prepend(Levels("KP")).ToArray();
        }
    }

    /// <summary>
    /// The vent size calculator whose rationales hold the rationale.
    /// </summary>
    [Export(typeof(IVentSizeCalculatorFactory), IsSingleton = true)]
    internal sealed class VentSizeCalculatorFactory : IVentSizeCalculatorFactory
    {
        private readonly IVentSizeCalculator[] ventSizeCalculators;

        [ImportingConstructor]
        public VentSizeCalculatorFactory(IVentSizeCalculator[] ventSizeCalculators)
        {
            this.ventSizeCalculators = ventSizeCalculators;
        }

        public IVentSizeCalculator GetVentSizeCalculator(string rationaleName) =>
            ventSizeCalculators.Single(calculator => calculator.FittingRationale.Contains(rationaleName));
    }

    /// <summary>
    /// Soft gain for the vent prescription: the rationale's soft-speech insertion gain target and the full-on
    /// insertion gain of the instrument on the same bands.
    /// </summary>
    [Export(typeof(IVentSoftGainCalculator), IsSingleton = true)]
    internal sealed class VentSoftGainCalculator : IVentSoftGainCalculator
    {
        private readonly IRationaleCalculator rationaleCalculator;
        private readonly ILegalizerLimitsFactory legalizerLimitsFactory;
        private readonly IRealEarEngine realEarEngine;

        [ImportingConstructor]
        public VentSoftGainCalculator(IRationaleCalculator rationaleCalculator, ILegalizerLimitsFactory legalizerLimitsFactory, IRealEarEngine realEarEngine)
        {
            this.rationaleCalculator = rationaleCalculator;
            this.legalizerLimitsFactory = legalizerLimitsFactory;
            this.realEarEngine = realEarEngine;
        }

        public SoftGainInfo GetModifiedSoftIg(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            var target = rationaleCalculator.CalculateVentPrescriptionTarget(clientData, instrumentSelections, side);
            var instrumentKey = instrumentSelections.Value(side).InstrumentKey;
            var foig = legalizerLimitsFactory.CalculateFullOnInsertionGain(instrumentKey, prescribeContext.CorrectedRecdd(realEarEngine));
            return new SoftGainInfo(target.Gain[0], foig.ToFrequencies(target.Frequencies).Values);
        }
    }
}
