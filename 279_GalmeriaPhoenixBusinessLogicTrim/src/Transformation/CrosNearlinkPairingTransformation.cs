/*
 * Exposes an "Enable"/"Disable" trimmer for CROS receiver pairing on one side. Reading reports
 * "Enable" only when the StartFlag1 register, truncated to an int, equals the
 * "CCP.PublicStartFlagIndex" constant for that side's hearing device configuration. Writing never
 * touches StartFlag1 itself. It passes every accessible prod reg to the binaural pairing service,
 * which sets or removes the pairing, and returns that service's result.
 */
using System.Linq;
using Syrora.MpConfig;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Config.Contracts.Model;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class CrosNearlinkPairingTransformation : ITrimmerTransformation, ILoggable
    {
        private readonly IBinauralPairing binauralPairing;
        private readonly IQueryConstantsModel constantsModel;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public CrosNearlinkPairingTransformation(
            IBinauralPairing binauralPairing,
            IQueryConstantsModel constantsModel,
            [Instance(IsOptional = true)] ILogging<CrosNearlinkPairingTransformation> logging = null)
        {
            Logging = logging;
            this.binauralPairing = binauralPairing;
            this.constantsModel = constantsModel;
        }

        #region Implementation of ITrimmerTransformation

        public string Name => "CrosNearlinkPairingTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Starts at "Disable", which is what gets returned when StartFlag1 is absent, the
            // constant is not defined or the two values differ.
            TrimmerState trimmerState = arguments.CreateDefaultStringTrimmer("Disable");
            if (arguments.TryGetProdReg("StartFlag1", out DoubleProdRegs startFlag1ProdRegs))
            {
                // The cast truncates toward zero, so a stored 3.9 compares as 3.
                int startFlag1Value = (int) startFlag1ProdRegs.Value;
                // With no side in the locator, the first strict side of the selection is used, and
                // First throws when the selection has none.
                StrictSide side = arguments.TrimmerLocator.Side ?? arguments.InstrumentSelectionData.StrictSides().First();
				
                HearingDeviceConfiguration hearingDeviceConfiguration = arguments.InstrumentSelectionData.Value(side).InstrumentKey.ToHearingDeviceConfiguration();
                // The constant is looked up per device configuration, so two sides with different
                // instruments can compare against different indices.
                if (constantsModel.TryGetConstant("CCP.PublicStartFlagIndex", hearingDeviceConfiguration, out int publicStartFlagIndexValue))
                {
                    if (startFlag1Value == publicStartFlagIndexValue)
                    {
                        trimmerState.TrimmerValue.Value = "Enable";
                    }
                }
            }
            return trimmerState;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            StrictSide side = arguments.TrimmerLocator.Side ?? arguments.InstrumentSelectionData.StrictSides().First();
            HipcConfiguration instrumentKey = arguments.InstrumentSelectionData.Value(side).InstrumentKey;

            // The comparison is exact and case-sensitive, so any action value other than "Enable"
            // removes the pairing.
            if (arguments.TrimmerChangeAction.Value == "Enable")
            {
                return binauralPairing.SetCROSReceiverPairing(arguments.AccessibleProdRegs.ToArray(), instrumentKey, side);
            }
            return binauralPairing.RemoveCROSReceiverPairing(arguments.AccessibleProdRegs.ToArray(), side);
        }
        #endregion
    }
}
