using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Provides a transformation between a single string prod reg trimmer and a double prod regs (storing the string value as 0-N)
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class SingleStringToDoubleProdRegsTransformation : ITrimmerTransformation, ILoggable
    {
        [ImportingConstructor]
        public SingleStringToDoubleProdRegsTransformation([Instance(IsOptional = true)] ILogging<SingleStringToDoubleProdRegsTransformation> logging = null)
        {
            Logging = logging;
        }

        public ILogging Logging { get; private set; }

        #region ITrimmerTransformations Members

        /// <summary>
        /// Gets the name of the transformation (should contain the version nr as well!)
        /// </summary>
        public string Name
        {
            get { return "SingleStringToDoubleProdRegsTransformation"; }
        }

        /// <summary>
        /// Gets the type of the transformation - should only be ProdRegsBased or DifferenceInStorageAndReferencesBased
        /// </summary>
        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        /// <summary>
        /// Transforms from a given TrimmerChangeAction given into updates to the prodreg list provided
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            var doubleProdRegs = arguments.GetProdReg<DoubleProdRegs>();

            // The action value must be an integer string in invariant culture; anything else makes
            // int.Parse throw.
            var idx = int.Parse(arguments.TrimmerChangeAction.Value, CultureInfo.InvariantCulture);
            // Compares after truncating the stored double, so a stored 2.6 counts as equal to "2"
            // and is left untouched.
            if ((int)doubleProdRegs.Value == idx)
            {
                return false;
            }

            doubleProdRegs.Value = idx;
            return true;
        }

        /// <summary>
        /// Gets the current value of a trimmer, based on the prog reg values given
        /// </summary>        
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var doubleProdRegs = arguments.GetProdReg<DoubleProdRegs>();
            // "f0" rounds rather than truncates, so a stored 2.6 displays as "3" while Execute
            // treats it as 2.
            return arguments.CreateDefaultStringTrimmer(string.Format(CultureInfo.InvariantCulture, "{0:f0}", doubleProdRegs.Value));
        }

        #endregion
    }
}
