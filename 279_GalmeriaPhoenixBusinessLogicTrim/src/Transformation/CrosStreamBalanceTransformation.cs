/*
 * Reads and writes the CROS stream balance trimmer through a single-string-to-double prod-reg
 * transformation. It marks the trimmer read-only unless the stored "CrosSourceMixing" register
 * holds "MicAndStream". CrosSourceMixingTransformation zeroes this balance when that mode is left.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    [UsedImplicitly]
    internal class CrosStreamBalanceTransformation : ITrimmerTransformation
    {
        private readonly ITrimmerTransformation singleStringToDoubleProdRegsTransformation = new SingleStringToDoubleProdRegsTransformation();

        #region Implementation of ITrimmerTransformation

        public string Name => "CrosStreamBalanceTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            return singleStringToDoubleProdRegsTransformation.Execute(arguments);
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            TrimmerState trimmerState = singleStringToDoubleProdRegsTransformation.GetTrimmer(arguments);
            bool isBiCros = IsBiCros(arguments);
            // Any other mixing value, or a mixing register that is not a string register, makes
            // the trimmer read-only.
            trimmerState.TrimmerValue.IsReadOnly = !isBiCros;
            return trimmerState;
        }

        private static bool IsBiCros(TrimmerTransformationArguments arguments)
        {
            // Reads stored state from ReadOnlyProdRegs, not the pending change, and Single throws
            // if the mixing register is missing or duplicated.
            var prodRegsValue = arguments.ReadOnlyProdRegs.Single(p => p.Name == "CrosSourceMixing");
            return prodRegsValue is StringProdRegs stringProdRegs
                   && stringProdRegs.Value == "MicAndStream";
        }

        #endregion
    }
}
