// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    /// <summary>
    /// Combined formula: the vent size is blended from the P/F and the CACP estimations
    /// depending on the hearing loss at FMIN:
    /// 
    /// If FMIN &lt; 50 dB → combined = P/F
    /// If FMIN ≥ 70 dB → combined = CACP
    /// In between, the weight of P/F decreases linearly.
    /// 
    /// FMIN = 500Hz on audiogram
    /// VCACP = VS from CACP prescription
    /// VPF = VS from P/F prescription
    /// </summary>
    [Export(typeof(IVentSizeCalculator), IsSingleton = true)]
    internal class CombinedVentSizeCalculator : VentSizeCalculatorBase, IVentSizeCalculator
    {
        #region private fields

        private readonly IQueryConstantsModel constantsModel;
        private readonly IAudiogramProcessingEngineService audiogramProcessing;
        #endregion

        #region Properties
        public override IReadOnlyList<string> FittingRationale { get; } = new string[] { "FVM.FittingRationale.DSL50aAdult", "FVM.FittingRationale.DSL50aPaed", "FVM.FittingRationale.NALNL1", "FVM.FittingRationale.NALNL2", "FVM.FittingRationale.BernafitComfort", "FVM.FittingRationale.BernafitNL", "FVM.FittingRationale.DSESP", "FVM.FittingRationale.DSElin" };

        #endregion

        #region constructor

        [ImportingConstructor]
        public CombinedVentSizeCalculator(IQueryConstantsModel constantsModel,
            IAudiogramProcessingEngineService audiogramProcessing,
            [Instance(IsOptional = true)] ILogging<CombinedVentSizeCalculator> logging = null)
            : base(constantsModel, logging)
        {
            this.constantsModel = constantsModel;
            this.audiogramProcessing = audiogramProcessing;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Weight 1 means entirely the P/F vent size and 0 means entirely CACP; for example, 60 dB
        /// at 500 Hz gives 0.5.
        /// </summary>
        public double CalculateVentSize(SoftGainInfo softIg, ClinicalPatientData clientData, string rationaleName,
            StrictSide side, HipcConfiguration instrumentKey)
        {
            //***1. Audiogram processor
            var audiogramProcessingFlags = new AudiogramProcessingConfiguration() { ProcessingFlags = ProcessingFlags.KeepMissingDataAsMissingData };
            // Missing audiogram points are kept as missing, so the 500 Hz lookup below depends on
            // how GetValue handles that case.
            var ac = audiogramProcessing.GetAC(instrumentKey, clientData, rationaleName, side, audiogramProcessingFlags);

            //***2.CACP estimation
            var deltaG = softIg.Foig[0] - 12.4;
            //Getting LF Delta
            var hearingDeviceConfiguration = instrumentKey.ToHearingDeviceConfiguration();
            // A CACP-specific delta takes priority; the platform-wide value is only the fallback.
            if (!constantsModel.TryGetConstant("CACP.LFDelta", hearingDeviceConfiguration, out double lowFrequencyDelta))
            {
                lowFrequencyDelta = constantsModel.GetConstant<double>("FSPlatform.LFDelta", hearingDeviceConfiguration);
            }
            // The CACP estimate uses deltaG taken from the first Fo-IG value minus 12.4, while P/F
            // uses the configured low-frequency delta.
            var outputCACP =  CalculateVentSize(softIg.PersonalSoftGain,softIg.Foig, deltaG, side, instrumentKey);
            var outputPF = CalculateVentSize(softIg.PersonalSoftGain, softIg.Foig, lowFrequencyDelta, side, instrumentKey);

            var fmin = ac.GetValue(500.0);
            //***3.conditional check
            var combined = 0.0;
            //If FMIN < 50 dB → combined = P/F
            if (fmin < 50.0)
            {
                combined = 1;
            }
            //If FMIN < 70 dB → linear blend between P/F and CACP
            else if (fmin < 70.0)
            {
                combined = 1 -((fmin - 50.0) / (70.0 - 50.0));
            }
            // At or above 70 dB the weight stays 0, so CACP is used alone. The result is rounded
            // to 0.1, with halves rounded away from zero.
            return Math.Round(combined * outputPF + (1 - combined) * outputCACP, 1, MidpointRounding.AwayFromZero);
        }
        #endregion public methods
    }
}
