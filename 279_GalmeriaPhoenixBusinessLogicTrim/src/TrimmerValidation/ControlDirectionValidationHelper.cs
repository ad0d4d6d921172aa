using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// This class contains several ControlDirection and Binaural validation used in different methods as such 'ControlDirectionValidationHelper'
    /// </summary>
    [Export(typeof(ControlDirectionValidationHelper), IsSingleton = true)]
    class ControlDirectionValidationHelper
    {
        /// <summary>
        /// These are created directly rather than injected, so the control direction validator here
        /// has no logging.
        /// </summary>
        private readonly ITrimmersValidation binauralValidation = new BinauralValidation();
        private readonly ITrimmersValidation controlDirectionValidation = new ControlDirectionValidation(null);
        /// <summary>
        /// Runs binaural validation restricted to the named binaural setting, then control
        /// direction validation restricted to ControlDirection, and merges both results without
        /// duplicates. ProdRegsToLegalize is replaced in place during the calls and restored at the
        /// end; an exception partway leaves it altered.
        /// </summary>
        public IEnumerable<TrimmerLocator> ControlDirectionValidation(TrimmerValidateArguments arguments, string binauralProdRegsName)
        {
            //Store trimmers of interest
            var prodRegToLegalizeTemp = arguments.ProdRegsToLegalize;

            //Temporarily change arguments to validate binaural prod regs
            var prodRegsWithoutControlDirection = arguments.ProdRegsToLegalize.Where(item => item.Name.Equals(binauralProdRegsName));

            //Temporarily change arguments to validate control direction prod regs
            var otherProdRegs = arguments.ProdRegsToLegalize.Where(item => item.Name.Equals("ControlDirection"));

            //Validate binaural
            arguments.ProdRegsToLegalize = prodRegsWithoutControlDirection.ToArray();
            // The filtered list is materialised before the assignment, because a lazy query over
            // the property would see the replaced list.
            var binauralTrimmers = binauralValidation.ValidateTrimmers(arguments);

            //Validate other
            arguments.ProdRegsToLegalize = otherProdRegs.ToArray();

            // ToList forces evaluation while the ControlDirection-only list is still in place.
            var trimmersToValidate = controlDirectionValidation.ValidateTrimmers(arguments).ToList();
            
            //Add binaural validations
            arguments.ProdRegsToLegalize = prodRegToLegalizeTemp;
            trimmersToValidate.AddRange(binauralTrimmers);

            return trimmersToValidate.Distinct();
        }

        public IEnumerable<TrimmerLocator> ControlDirectionValidation(TrimmerValidateArguments arguments)
        {
            //Store trimmers of interest
            var prodRegToLegalizeTemp = arguments.ProdRegsToLegalize;

            //Temporarily change arguments to validate control direction prod regs
            var otherProdRegs = arguments.ProdRegsToLegalize.Where(item => item.Name.Equals("ControlDirection"));

            //Validate other
            arguments.ProdRegsToLegalize = otherProdRegs.ToArray();
            // Evaluation is lazy only at Distinct, but the result is already computed by
            // ValidateTrimmers, so restoring the list afterwards does not change it.
            var trimmersToValidate = controlDirectionValidation.ValidateTrimmers(arguments);

            arguments.ProdRegsToLegalize = prodRegToLegalizeTemp;
            return trimmersToValidate.Distinct();
        }
    }
}
