/*
 * Narrows the prod regs to the applicable sides and hands both reads and writes to the
 * transformation injected under the "BinauralMonauralStringProdRegsTransformation" instance name.
 * Execute builds new change arguments from the originals plus the filtered list and returns
 * whatever the delegate reports. GetTrimmer does the same with get arguments, then replaces the
 * possible values in the returned state with the list from the trimmer definition's string config.
 */
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AccessibleProdRegsTransformation : ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// Does all the real work; this class only reshapes the arguments it passes on.
        /// </summary>
        private readonly ITrimmerTransformation binauralMonauralStringProdRegsTransformation;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AccessibleProdRegsTransformation(
            [Instance("BinauralMonauralStringProdRegsTransformation")]
            ITrimmerTransformation binauralMonauralStringProdRegsTransformation,
            [Instance(IsOptional = true)] ILogging<AccessibleProdRegsTransformation> logging = null)
        {
            this.binauralMonauralStringProdRegsTransformation = binauralMonauralStringProdRegsTransformation;
            Logging = logging;
        }

        public string Name => nameof(AccessibleProdRegsTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // The list is built once here so the new arguments hold a fixed set of prod regs, not
            // a lazy query.
            var prodRegsList = arguments.GetProdRegsForApplicableSides<ProdRegsValue>().ToList();

            var newArguments = new TrimmerChangeArguments(arguments, prodRegsList);

            return this.binauralMonauralStringProdRegsTransformation.Execute(newArguments);
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var prodRegsList = arguments.GetProdRegsForApplicableSides<ProdRegsValue>().ToList();


            // The cast to the base arguments type decides which constructor overload is used for
            // the copy.
            var newArguments = new TrimmerGetArguments((TrimmerTransformationArguments)arguments, prodRegsList);

            var state = this.binauralMonauralStringProdRegsTransformation.GetTrimmer(newArguments);
            // The definition's string list overrides whatever possible values the delegate set, so
            // callers always see the configured options.
            state.TrimmerValue.PossibleValues = arguments.TrimmerDefinition.StringConfig.PossibleValues;
            return state;
        }
    }
}
