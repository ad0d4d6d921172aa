/*
 * Exports a singleton trimmer transformation that behaves like the single-string register
 * transformation it derives from. The only difference is that the state it reports marks two
 * values as disabled.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export("AudibleIndicatorsTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AudibleIndicatorsTransformation : SingleStringProdRegsTransformation
    {
        [ImportingConstructor]
        public AudibleIndicatorsTransformation([Instance(IsOptional = true)] ILogging<SingleStringProdRegsTransformation>? logging = null)
            : base(logging)
        {
        }

        public override string Name => "AudibleIndicatorsTransformation";

        public override TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var trimmerState = base.GetTrimmer(arguments);
            // This replaces any disabled values the base set rather than adding to them, and it
            // relies on the base state always carrying a TrimmerValue.
            trimmerState.TrimmerValue!.DisabledValues = new[] { "disable_spoken", "disable_tonal" };
            return trimmerState;
        }
    }
}
