/*
 * Reading the DAI startup program trimmer is handed to the transformation exported as
 * "BinauralMonauralStringProdRegsTransformation". Writing is done here. The requested string is
 * copied into each string register returned for the applicable sides, and true is returned only if
 * at least one register actually changed.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	/// <summary>
	/// The named export lets other parts import this implementation by name instead of by type
	/// alone.
	/// </summary>
	[Export("DAIStartupProgramTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class DAIStartupProgramTransformation : ITrimmerTransformation, ILoggable
    {
        private readonly ITrimmerTransformation binauralMonauralStringProdRegsTransformation;
        public ILogging Logging { get; private set; }

		#region Implementation of ITrimmerTransformation

        [ImportingConstructor]
        public DAIStartupProgramTransformation(
            [Instance("BinauralMonauralStringProdRegsTransformation")]ITrimmerTransformation binauralMonauralStringProdRegsTransformation,
            [Instance(IsOptional = true)] ILogging<DAIStartupProgramTransformation> logging = null)
        {
            this.binauralMonauralStringProdRegsTransformation = binauralMonauralStringProdRegsTransformation;
            this.Logging = logging;
        }

        public string Name => "DAIStartupProgramTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            return binauralMonauralStringProdRegsTransformation.GetTrimmer(arguments);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            IEnumerable<StringProdRegs> daiProdRegsForApplicableSides = arguments.GetProdRegsForApplicableSides<StringProdRegs>();

            // For example, with two sides where only one already holds the target, one register is
            // written and true is returned. If both already hold it, the result is false.
            bool hasChange = false;
            foreach (StringProdRegs prodReg in daiProdRegsForApplicableSides)
            {
                // Only registers that differ are written, which keeps unchanged sides out of the
                // result.
                if (prodReg.Value != arguments.TrimmerChangeAction.Value)
                {
                    prodReg.Value = arguments.TrimmerChangeAction.Value;
                    hasChange = true;
                }
            }

            return hasChange;
        }
        #endregion
    }
}
