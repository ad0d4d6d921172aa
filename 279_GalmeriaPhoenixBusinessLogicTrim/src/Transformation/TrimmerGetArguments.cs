/*
 * Arguments for reading a trimmer state, built fresh or copied from any transformation arguments,
 * including change arguments whose action is then dropped; an optional register list replaces the
 * accessible registers only when given.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class TrimmerGetArguments : TrimmerTransformationArguments
    {
        public TrimmerGetArguments(
            TrimmerDefinition trimmerDefinition,
            SystemProdRegs prodRegs,
            TrimmerLocator trimmerLocator,
            ITrimmerUtilities utilities,
            List<ProdRegsValue>? accessibleProdRegs = null)
            : base(trimmerDefinition, prodRegs, trimmerLocator, utilities)
        {
            if (accessibleProdRegs != null)
            {
                this.AccessibleProdRegs = accessibleProdRegs;
            }
        }

        public TrimmerGetArguments(TrimmerTransformationArguments prototype, List<ProdRegsValue>? accessibleProdRegs = null)
            : base(prototype)
        {
            if (accessibleProdRegs != null)
            {
                this.AccessibleProdRegs = accessibleProdRegs;
            }
        }
    }
}
