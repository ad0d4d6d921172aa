/*
 * Flattens a product-register unit into one lazy sequence in a fixed order: double values, then
 * string values, vectors and matrices. A null unit or a null collection adds nothing.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    internal static class Utils
    {
        /// <summary>
        /// Because this is an iterator, the null checks run only when enumeration starts, not when
        /// the method is called.
        /// </summary>
        public static IEnumerable<ProdRegsValue> AllProdRegs(this ProdRegsUnit unit)
        {
            if (unit == null)
            {
                yield break;
            }

            if (unit.DoubleValue != null)
            {
                foreach (var p in unit.DoubleValue)
                {
                    yield return p;
                }
            }

            if (unit.StringValue != null)
            {
                foreach (var p in unit.StringValue)
                {
                    yield return p;
                }
            }

            if (unit.VectorDouble != null)
            {
                foreach (var p in unit.VectorDouble)
                {
                    yield return p;
                }
            }

            if (unit.MatrixDouble != null)
            {
                foreach (var p in unit.MatrixDouble)
                {
                    yield return p;
                }
            }
        }
    }
}
