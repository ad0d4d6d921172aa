// Own code: the vent compensation of the standard (air-conduction) instrument, which the gain, MPO-limit, volume-control
// and frequency-lowering prescriptions ask for and nothing implemented, written from its callers and the bone-anchored one.
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// The gain the fitted vent takes away is given back: the inverse of the vent's internal response (its effect on the
    /// instrument's output in the ear, for the client's vent length) on the fitting bands, the same at every kneepoint level
    /// and applied linearly.
    /// </summary>
    [Export(typeof(IVentCompensationCalculation), IsSingleton = true)]
    internal sealed class HIVentCompensationCalculation : IVentCompensationCalculation
    {
        private readonly IQueryConstantsModel configuration;
        private readonly IAcousticalTransformation acousticalTransformation;

        public string HearingDeviceType => "HIPC.HearingDeviceType.HI";

        [ImportingConstructor]
        public HIVentCompensationCalculation(IQueryConstantsModel configuration, IAcousticalTransformation acousticalTransformation)
        {
            this.configuration = configuration;
            this.acousticalTransformation = acousticalTransformation;
        }

        public IVentCompensation Calculate(IPrescribeContext prescribeContext, double[][] kneePointLevels,
            ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelectionData, StrictSide side)
        {
            if (kneePointLevels == null)
            {
                throw new ArgumentNullException(nameof(kneePointLevels));
            }

            var instrumentKey = instrumentSelectionData.Value(side).InstrumentKey;
            var bands = prescribeContext.FittingCenterFrequencies(configuration, instrumentKey);
            var ventLength = configuration.GetConstant<double>("ASTHI.VentLength", instrumentKey.ToHearingDeviceConfiguration(),
                new SelectionGate[] { new SelectionGateInt { Name = "ASTHI.AgeInMonths", Value = clientData.AgeInMonths } });
            var inverseVentResponse = acousticalTransformation.GetInternalVentResponse(instrumentKey, ventLength).ToFrequencies(bands).Values
                .Select(response => -response).ToArray();

            var full = kneePointLevels.Select(_ => inverseVentResponse.ToArray()).ToArray();
            return new VentCompensation
            {
                FullCompensation = full,
                LinearCompensation = full.Select(row => row.ToArray()).ToArray(),
                NonLinearCompensation = full.Select(row => new double[row.Length]).ToArray(),
            };
        }
    }
}
