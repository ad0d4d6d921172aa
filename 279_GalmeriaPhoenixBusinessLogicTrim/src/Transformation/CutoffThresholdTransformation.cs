/*
 * Implements the frequency cutoff threshold trimmer on top of GainOffsetValueTransformationBase,
 * which decides when its hooks run. This class supplies the hooks. It reads and writes
 * "FrequencyCutoffThreshold" as an integer, and when the threshold moves it recomputes the gains
 * through the cutoff threshold helper, which reverts the old offset and applies the new one.
 */
using System.Globalization;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class CutoffThresholdTransformation : GainOffsetValueTransformationBase
    {
        private readonly ICutoffThresholdHelper cutoffThresholdHelper;
        public override string Name => "CutoffThresholdTransformation";

        /// <summary>
        /// Passes both the current and the new index, so the helper removes the old offset before
        /// adding the new one rather than stacking them.
        /// </summary>
        protected override double[][] ComputeNewGains(
            double[][] inputGains,
            TrimmerTransformationArguments arguments,
            int currentProdRegsIndex,
            int newProdRegsIndex,
            bool updateGainsBlocked)
        {
            return cutoffThresholdHelper.RevertAndApplyThresholdOffset(inputGains,
                arguments,
                currentProdRegsIndex,
                newProdRegsIndex);
        }



        protected override int GetProdRegOffsetValue(TrimmerTransformationArguments arguments)
        {
            StringProdRegs currentProdRegsValue = arguments.GetProdReg<StringProdRegs>("FrequencyCutoffThreshold");
            // int.Parse throws when the stored text is not an integer.
            return int.Parse(currentProdRegsValue.Value);
        }

        protected override void SetProdRegOffsetValue(TrimmerChangeArguments arguments, int value)
        {
            StringProdRegs currentProdRegsValue = arguments.GetProdReg<StringProdRegs>("FrequencyCutoffThreshold");
            // Invariant culture keeps the stored text plain, for example -5 is written as "-5".
            currentProdRegsValue.Value = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The constants model, gain offset helper and logging go to the base class, and only the
        /// cutoff helper is kept here.
        /// </summary>
        [ImportingConstructor]
        public CutoffThresholdTransformation(
            IGainOffsetTransformationHelper gainOffsetTransformationHelper,
            ICutoffThresholdHelper cutoffThresholdHelper,
            IQueryConstantsModel constantsModel,
            [Instance(IsOptional = true)] ILogging<CutoffThresholdTransformation> logging = null)
            : base(constantsModel, gainOffsetTransformationHelper, logging)
        {
            this.cutoffThresholdHelper = cutoffThresholdHelper;
        }
    }
}
