/*
 * Keeps the "ReserveGain" string registers behind a string trimmer. Reading shows the value of the
 * first such register. Writing copies the requested value into every such register, and when any
 * of them differed, runs the feedback gain legalizer's volume control step once for each strict
 * side.
 */
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class VCRangeTransformation : ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }
        private readonly FeedbackGainLegalizer feedbackGainlegalizer;

        [ImportingConstructor]
        public VCRangeTransformation(FeedbackGainLegalizer feedbackGainlegalizer, [Instance(IsOptional = true)] ILogging<VCRangeTransformation> logging = null)
        {
            Logging = logging;
            this.feedbackGainlegalizer = feedbackGainlegalizer;
        }

        public string Name
        {
            get { return "VCRangeTransformation"; }
        }


        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // With no matching register, FirstOrDefault yields null and the null-conditional
            // passes a null value to the default string trimmer.
            var reserveGainProdRegs = arguments.GetProdRegs<StringProdRegs>(name: "ReserveGain")
                .FirstOrDefault();

            return arguments.CreateDefaultStringTrimmer(reserveGainProdRegs?.Value);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            bool changed = false;

            foreach (var reserveGain in arguments.GetProdRegs<StringProdRegs>(name: "ReserveGain"))
            {
                // The compound OR sets changed to true if any one register differed, yet the value
                // is still written to all of them, including those already equal.
                changed |= !reserveGain.Value.Equals(arguments.TrimmerChangeAction.Value);
                reserveGain.Value = arguments.TrimmerChangeAction.Value;
            }

            // Legalization runs only on a real change, so re-applying the current value leaves the
            // other registers untouched and returns false.
            if (changed)
            {
                foreach (var strictSide in arguments.InstrumentSelectionData.StrictSides())
                {
                    feedbackGainlegalizer.LegalizeVolumeControl(arguments, strictSide);
                }
            }

            return changed;
        }
    }
}
