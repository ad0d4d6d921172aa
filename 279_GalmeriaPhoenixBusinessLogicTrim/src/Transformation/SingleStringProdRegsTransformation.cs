using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Provides a transformation between a trimmer and a string prod reg - the prod reg is just copied
    /// </summary>
    [Export("SingleStringProdRegsTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class SingleStringProdRegsTransformation : ITrimmerTransformation, ILoggable
    {
        [ImportingConstructor]
        public SingleStringProdRegsTransformation([Instance(IsOptional = true)] ILogging<SingleStringProdRegsTransformation> logging = null)
        {
            Logging = logging;
        }

        public ILogging Logging { get; private set; }

        #region ITrimmerTransformations Members

        /// <summary>
        /// Gets the name of the transformation (should contain the version nr as well!)
        /// </summary>
        public virtual string Name
        {
            get { return "SingleStringProdRegsTransformation"; }
        }

        /// <summary>
        /// Gets the type of the transformation - should only be ProdRegsBased or DifferenceInStorageAndReferencesBased
        /// </summary>
        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        /// <summary>
        /// Gets the current value of a trimmer, based on the prog reg values given
        /// </summary>       
        public virtual TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // The trimmer text is the prod reg string unchanged; no parsing or validation takes
            // place in either direction.
            var stringProdRegs = arguments.GetProdReg<StringProdRegs>();
            return arguments.CreateDefaultStringTrimmer(stringProdRegs.Value);
        }

        /// <summary>
        /// Transforms from a given TrimmerChangeAction given into updates to the prodreg list provided
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            var stringProdRegs = arguments.GetProdReg<StringProdRegs>();
            // Equal strings return false so an unchanged value is not reported as a modification;
            // a null stored value would throw on Equals.
            if (stringProdRegs.Value.Equals(arguments.TrimmerChangeAction.Value))
            {
                return false;
            }

            // The new text is stored as given, including values the device may not accept.
            stringProdRegs.Value = arguments.TrimmerChangeAction.Value;
            return true;
        }
        #endregion
    }
}
