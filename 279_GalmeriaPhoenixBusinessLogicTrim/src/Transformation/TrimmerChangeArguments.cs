/*
 * Arguments for applying a trimmer change. On top of the shared transformation arguments they
 * carry the requested plain or matrix action. A copy keeps that action while optionally swapping
 * in a different set of accessible registers.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class TrimmerChangeArguments : TrimmerTransformationArguments
    {
        public TrimmerChangeArguments(
            TrimmerDefinition trimmerDefinition,
            SystemProdRegs prodRegs,
            TrimmerLocator trimmerLocator,
            ITrimmerUtilities utilities,
            List<ProdRegsValue> accessibleProdRegs)
            : base(trimmerDefinition, prodRegs, trimmerLocator, utilities)
        {
            this.AccessibleProdRegs = accessibleProdRegs;
        }

        /// <summary>
        /// The base copy already takes over the prototype's accessible registers; a non-null list
        /// replaces them, as AutoPhoneMTBalanceTransformation does with its program-filtered list.
        /// </summary>
        public TrimmerChangeArguments(TrimmerChangeArguments prototype, List<ProdRegsValue>? accessibleProdRegs = null)
            : base(prototype)
        {
            this.TrimmerChangeAction = prototype.TrimmerChangeAction;
            this.MatrixTrimmerChangeAction = prototype.MatrixTrimmerChangeAction;
            if (accessibleProdRegs != null)
            {
                this.AccessibleProdRegs = accessibleProdRegs;
            }
        }

        public TrimmerAction? TrimmerChangeAction { get; set; }

        public MatrixTrimmerAction? MatrixTrimmerChangeAction { get; set; }

        public override bool IsValid(out string message)
        {
            if (!base.IsValid(out message))
            {
                return false;
            }

            // && binds tighter than ||, so with no action only the base check counts. Otherwise
            // the action's locator sides and value must both pass, and message holds the first
            // failure.
            return this.TrimmerChangeAction == null ||
                   this.ValidateSides(this.TrimmerChangeAction.Locator, out message) &&
                   this.ValidateValue(this.TrimmerChangeAction.Value, out message);
        }
    }
}
