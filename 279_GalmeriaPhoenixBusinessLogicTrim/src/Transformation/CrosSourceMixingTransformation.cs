/*
 * Writes the CROS source mixing trimmer by running a single-string prod-reg transformation on just
 * the "CrosSourceMixing" register. Whenever the requested mode is not "MicAndStream", it also
 * forces the "CrosStreamBalance" register to 0. Reading goes through the same delegate, restricted
 * to the same register.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class CrosSourceMixingTransformation : ITrimmerTransformation
    {
        /// <summary>
        /// Created here rather than imported, and kept for the life of the singleton.
        /// </summary>
        private readonly ITrimmerTransformation singleStringProdRegsTransformation = new SingleStringProdRegsTransformation();

        #region Implementation of ITrimmerTransformation

        public string Name => "CrosSourceMixingTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            ProdRegsValue matrixProdRegs = arguments.AccessibleProdRegs.FirstOrDefault(p => p.Name == "CrosSourceMixing");
            if (matrixProdRegs == null)
            {
                // Without the mixing register nothing is written and the balance is left alone.
                return false;
            }
            // ReSharper disable once ReplaceWithSingleCallToFirstOrDefault
            ProdRegsValue streamBalanceProdRegs = arguments.AccessibleProdRegs.FirstOrDefault(p => p.Name == "CrosStreamBalance");
            
            // Narrowing the list to one register means the delegate can only see and change the
            // mixing register.
            var sourceMixingArguments = new TrimmerChangeArguments(arguments, new List<ProdRegsValue> { matrixProdRegs });
            var success = singleStringProdRegsTransformation.Execute(sourceMixingArguments);
            
            // The balance reset does not depend on the delegate's success, and it is not reflected
            // in the returned value.
            if (!IsBiCros(arguments) && streamBalanceProdRegs != null)
            {
                var doubleProdRegs = streamBalanceProdRegs as DoubleProdRegs;
                if (doubleProdRegs.Value != 0)
                {
                    doubleProdRegs.Value = 0;    
                }
            }
            
            return success;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Single throws when the register is absent or appears more than once, whereas Execute
            // returns false in that case.
            ProdRegsValue prodRegsValue = arguments.AccessibleProdRegs.Single(p => p.Name == "CrosSourceMixing");
            var filteredArguments = new TrimmerGetArguments(arguments, new List<ProdRegsValue> { prodRegsValue });
            return singleStringProdRegsTransformation.GetTrimmer(filteredArguments);
        }

        private static bool IsBiCros(TrimmerChangeArguments arguments)
        {
            // Judges the mode from the requested action, not from the stored register, so the
            // reset applies to the value being written.
            return arguments?.TrimmerChangeAction.Value == "MicAndStream";
        }

        #endregion
    }
}
