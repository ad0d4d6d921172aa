// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    /// <summary>
    /// VAC+:
    /// VS = INT(0.5 * FMIN * VCACP + 0.25 * FMAX * VCACP + 0.25 * (500 - FMIN) * VCACP + 0.1).
    /// </summary>
    [Export(typeof(IVentSizeCalculator), IsSingleton = true)]
    internal class StandardVentSizeCalculator : VentSizeCalculatorBase, IVentSizeCalculator
    {
        #region private fields
        private readonly IQueryConstantsModel constantsModel;
        #endregion

        #region Properties
        public override IReadOnlyList<string> FittingRationale { get; } = new string[] { "FVM.FittingRationale.VACPlus" };

        #endregion

        #region constructor

        [ImportingConstructor]
        public StandardVentSizeCalculator(IQueryConstantsModel constantsModel,
            [Instance(IsOptional = true)] ILogging<StandardVentSizeCalculator> logging = null)
            : base(constantsModel, logging)
        {
            this.constantsModel = constantsModel;
        }

        #endregion
        /// <summary>
        /// Uses P/F only, with the same low-frequency-delta lookup as the combined calculator.
        /// </summary>
        public double CalculateVentSize(SoftGainInfo softIg, ClinicalPatientData clientData, string rationaleName, StrictSide side, HipcConfiguration instrumentKey)
        {
            //AC is not used as this is a static non adaptive fitting algorithm. 
            //Fo-IG and personal soft gain (PSG) do include level spectrum from the audiogram already.
            var hearingDeviceConfiguration = instrumentKey.ToHearingDeviceConfiguration();
            if (!constantsModel.TryGetConstant("CACP.LFDelta", hearingDeviceConfiguration, out double lowFrequencyDelta))
            {
                lowFrequencyDelta = constantsModel.GetConstant<double>("FSPlatform.LFDelta", hearingDeviceConfiguration);
            }
            var output = CalculateVentSize(softIg.PersonalSoftGain, softIg.Foig, lowFrequencyDelta, side, instrumentKey);
            return output;
        }
    }
}
