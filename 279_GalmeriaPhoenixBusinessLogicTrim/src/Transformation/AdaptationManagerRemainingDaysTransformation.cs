/*
 * Reports the days left in an adaptation as a read-only computed matrix trimmer. GetTrimmer
 * returns -1 once the side's instrument selection data records a completed automatic adaptation.
 * Otherwise it multiplies the steps still to go, EndStep minus CurrentStep, by
 * AdaptationTimePerStep and rounds the product, reading all three from the read-only prod regs.
 * Execute refuses every change, logs an error and returns false.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AdaptationManagerRemainingDaysTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AdaptationManagerRemainingDaysTransformation(
            IQueryVariabilityModel fvmModel,
            Lazy<ILegalizerEngine> legalizer,
            [Instance(IsOptional = true)] ILogging<AdaptationManagerRemainingDaysTransformation> logging = null) : base(fvmModel, legalizer)
        {
            Logging = logging;
        }

        public string Name => nameof(AdaptationManagerRemainingDaysTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var state = new TrimmerState { MatrixTrimmerValue = this.CreatePrototype(arguments.TrimmerDefinition) };

            int remainingDays;
            if (HasAutomaticAdaptationCompleted(arguments))
            {
                // -1 marks a finished automatic adaptation rather than a day count.
                remainingDays = -1;
            }
            else
            {
                var adaptationTimePerStep = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.ReadOnlyProdRegs, "AdaptationTimePerStep").Value;
                var currentStep = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.ReadOnlyProdRegs, "CurrentStep").Value;
                var endStep = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.ReadOnlyProdRegs, "EndStep").Value;
                // Adding 0.5 before the int cast rounds half up for non-negative products: end 4,
                // current 2.5 and 7 days per step give 10.5 + 0.5 = 11. A negative product only
                // truncates toward zero, so -1.5 gives -1.
                remainingDays = (int)((endStep - currentStep) * adaptationTimePerStep + 0.5);
            }

            state.MatrixTrimmerValue.Value = BoxAsMatrix(remainingDays);
            return state;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            this.Log().Error("Not expected setting duration in days directly");
            return false;
        }

        private static bool HasAutomaticAdaptationCompleted(TrimmerTransformationArguments arguments)
        {
            // Side.Value throws InvalidOperationException for a locator without a side, and the
            // accessor's ExecuteTransformation catches that type and logs it.
            var side = arguments.TrimmerLocator.Side.Value;
            var instrumentSelectionDataOfSide = arguments.InstrumentSelectionData.Value(side);

            return instrumentSelectionDataOfSide.CompletedAutomaticAdaptation != null;
        }
    }
}
