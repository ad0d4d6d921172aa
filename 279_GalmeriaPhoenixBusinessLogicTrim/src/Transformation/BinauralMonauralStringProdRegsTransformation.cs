using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// As the binaural string transformation, on the applicable sides only: the locator's side (monaural), or every
    /// side that is not shadow calculated when the locator names none and both instruments are fitted (binaural).
    /// </summary>
    [Export("BinauralMonauralStringProdRegsTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class BinauralMonauralStringProdRegsTransformation : BinauralStringProdRegsTransformation
    {
        [ImportingConstructor]
        public BinauralMonauralStringProdRegsTransformation([Instance(IsOptional = true)] ILogging<BinauralMonauralStringProdRegsTransformation> logging = null)
            : base(null)
        {
            Logging = logging;
        }

        public override string Name => nameof(BinauralMonauralStringProdRegsTransformation);

        protected override IEnumerable<StringProdRegs> GetStringProdRegs(TrimmerTransformationArguments arguments)
        {
            return arguments.GetProdRegsForApplicableSides<StringProdRegs>();
        }
    }
}
