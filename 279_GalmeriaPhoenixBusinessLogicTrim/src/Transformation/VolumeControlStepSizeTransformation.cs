/*
 * Handles the volume control step size trimmer by passing only the "Type" prod regs to the
 * injected binaural/monaural string transformation. Execute then sets the default volume range and
 * the related prod regs through VolumeControlLimitHelper, in that order.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class VolumeControlStepSizeTransformation : ITrimmerTransformation
    {
        private readonly ITrimmerTransformation stepTypeTransformation;
        private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;
        private readonly IGainLegalizer gainLegalizer;

        public virtual string Name => "VolumeControlStepSizeTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        [ImportingConstructor]
        public VolumeControlStepSizeTransformation(
            [Instance("BinauralMonauralStringProdRegsTransformation")] ITrimmerTransformation binauralMonauralStringProdRegsTransformation,
            IVolumeControlLimitCalculator volumeControlLimitCalculator,
            IGainLegalizer gainLegalizer)
        {
            stepTypeTransformation = binauralMonauralStringProdRegsTransformation;
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
            this.gainLegalizer = gainLegalizer;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // The filtered list is wrapped in new arguments built from the originals, so the
            // delegate reads only prod regs named "Type".
            var prodRegs = arguments.AccessibleProdRegs.Where(p => p.Name == "Type").ToList();
            var newArguments = new TrimmerGetArguments(arguments, prodRegs);
            return this.stepTypeTransformation.GetTrimmer(newArguments);
        }

        public virtual bool Execute(TrimmerChangeArguments arguments)
        {
            var prodRegs = arguments.AccessibleProdRegs.Where(p => p.Name == "Type").ToList();
            var newArguments = new TrimmerChangeArguments(arguments, prodRegs);
            // The delegate's result is not used, and Execute returns true whether or not anything
            // changed.
            this.stepTypeTransformation.Execute(newArguments);

            // Runs before SetRelatedProdRegs, which uses the limit calculator and the gain
            // legalizer on the same arguments.
            VolumeControlLimitHelper.SetHcpDefaultVolumeRange(arguments);
            VolumeControlLimitHelper.SetRelatedProdRegs(arguments, volumeControlLimitCalculator, gainLegalizer);

            return true;
        }
    }
}
