using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Provides a transformation between a trimmer and a string prod reg held on both sides: the trimmer shows the one
    /// value the sides share, and a change writes it to each of them.
    /// </summary>
    [Export("BinauralStringProdRegsTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class BinauralStringProdRegsTransformation : ITrimmerTransformation, ILoggable
    {
        [ImportingConstructor]
        public BinauralStringProdRegsTransformation([Instance(IsOptional = true)] ILogging<BinauralStringProdRegsTransformation> logging = null)
        {
            Logging = logging;
        }

        public ILogging Logging { get; protected set; }

        public virtual string Name => nameof(BinauralStringProdRegsTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        /// <summary>
        /// Sides holding different values throw, as no one value can be shown.
        /// </summary>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            return arguments.CreateDefaultStringTrimmer(GetStringProdRegs(arguments).GetUniqueValue());
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var value = arguments.TrimmerChangeAction.Value;
            var changed = false;
            foreach (var prodReg in GetStringProdRegs(arguments).Where(prodReg => prodReg.Value != value))
            {
                prodReg.Value = value;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// The string prod regs the trimmer's value is held in.
        /// </summary>
        protected virtual IEnumerable<StringProdRegs> GetStringProdRegs(TrimmerTransformationArguments arguments)
        {
            return arguments.AccessibleProdRegs.OfType<StringProdRegs>();
        }
    }
}
