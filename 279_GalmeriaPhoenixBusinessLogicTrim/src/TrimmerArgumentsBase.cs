/*
 * Holds the trimmer definition and the prodregs list that validation may read; AccessibleProdRegs
 * stays null unless a non-null list is passed, and only derived classes can replace it later.
 */
using System.Collections.Generic;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    public class TrimmerArgumentsBase
    {
        public TrimmerArgumentsBase()
        {

        }

        public TrimmerArgumentsBase(List<ProdRegsValue> accessibleProdRegs = null)
        {
            if (accessibleProdRegs != null)
            {
                AccessibleProdRegs = accessibleProdRegs;
            }
        }

        public TrimmerDefinition TrimmerDefinition { get; set; }

        /// <summary>
        /// Subset of materializedProdRegs accessible when validating
        /// </summary>
        public List<ProdRegsValue> AccessibleProdRegs { get; protected set; }
    }
}
