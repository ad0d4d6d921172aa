/*
 * Restricts curve adding while an AutoFit aided measurement runs on one side, and falls back to
 * the base input-level and type rules when no measurement is running. The measuring state is
 * cached from the AutoFit manager; the constructor fills it, and RefreshCache must be called again
 * whenever that state may have changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class CanAddAutoFitAidedCurve : CanAddAidedCurve
    {
        private AidedMeasuringInfo aidedMeasuringInfo;

        private readonly IAutoFitManager autoFitManager;
        private readonly string fittingSessionId;
        private readonly StrictSide side;
        /// <summary>
        /// Curves allowed during an initial measurement; the verification set below adds MpoTarget
        /// and uses the verification speech curves instead.
        /// </summary>
        private readonly UiCurveType[] measuringInitialCurveTypes = { UiCurveType.TargetResponse, UiCurveType.InitialLtass, UiCurveType.InitialPercentile30, UiCurveType.InitialPercentile99, UiCurveType.InitialSpeechBanana };
        private readonly UiCurveType[] measuringVerificationCurveTypes = { UiCurveType.TargetResponse, UiCurveType.MpoTarget, UiCurveType.VerificationLtass, UiCurveType.VerificationPercentile30, UiCurveType.VerificationPercentile99, UiCurveType.VerificationSpeechBanana };

        public CanAddAutoFitAidedCurve(string fittingSessionId, StrictSide side, IEnumerable<double> inputLevels, IEnumerable<SpeechmappingCurveTypeId> curveTypes, IAutoFitManager autoFitManager)
            : base(inputLevels, curveTypes)
        {
            this.fittingSessionId = fittingSessionId;
            this.side = side;
            this.autoFitManager = autoFitManager;
            RefreshCache();
        }

        public void RefreshCache()
        {
            // The result is kept until the next call, so CanAddCurve sees no later change by
            // itself.
            aidedMeasuringInfo = autoFitManager.GetAidedMeasuringInfo(fittingSessionId, side);
        }

        public override bool CanAddCurve(double inputLevel, UiCurveType curveType)
        {
            if (!aidedMeasuringInfo.IsMeasuring)
            {
                return base.CanAddCurve(inputLevel, curveType);
            }

            // While measuring, only the level being measured is accepted; missing details reject
            // every curve.
            if (aidedMeasuringInfo.Details == null || aidedMeasuringInfo.Details.InputLevel != inputLevel)
            {
                return false;
            }

            // Example: during an initial measurement at 65, (65, InitialLtass) is allowed, while
            // (65, MpoTarget) and (55, InitialLtass) are rejected.
            if (aidedMeasuringInfo.Details?.IsVerification == false)
            {
                return measuringInitialCurveTypes.Contains(curveType);
            }

            return measuringVerificationCurveTypes.Contains(curveType);
        }
    }
}
