/*
 * Registers a variant of the volume control step size transformation as a trimmer transformation.
 * Its Execute copies the requested action value into the "Type" string prod reg on the left and
 * right sides and reports success.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every trimmer change.
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    class VolumeControlStepSizeTransformationTechnical : VolumeControlStepSizeTransformation
    {
        /// <summary>
        /// All dependencies go unchanged to the base constructor.
        /// </summary>
        [ImportingConstructor]
        public VolumeControlStepSizeTransformationTechnical([Instance("BinauralMonauralStringProdRegsTransformation")] ITrimmerTransformation binauralMonauralStringProdRegsTransformation,
            IVolumeControlLimitCalculator volumeControlLimitCalculator, IGainLegalizer gainLegalizer) : base(binauralMonauralStringProdRegsTransformation, volumeControlLimitCalculator, gainLegalizer)
        {
        }

        public override string Name
        {
            get
            {
                return "VolumeControlStepSizeTransformationTechnical";
            }
        }

        /// <summary>
        /// Overrides the base Execute without calling it, so neither the limit calculator nor the
        /// gain legalizer is used here.
        /// </summary>
        public override bool Execute(TrimmerChangeArguments arguments)
        {
            var volumeControlStepSizeLeftProdReg = arguments.GetProdReg<StringProdRegs>("Type", side:StrictSide.Left);
            var volumeControlStepSizeRightProdReg = arguments.GetProdReg<StringProdRegs>("Type", side:StrictSide.Right);

            //Set new step value 
            volumeControlStepSizeLeftProdReg.Value = arguments.TrimmerChangeAction.Value;
            volumeControlStepSizeRightProdReg.Value = arguments.TrimmerChangeAction.Value;

            // Always returns true, since the value is not checked here.
            return true;
        }
    }
}
