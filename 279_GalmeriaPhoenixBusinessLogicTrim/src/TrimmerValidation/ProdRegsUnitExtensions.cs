/*
 * Looks up a named string, double or vector-of-double register inside a unit by scanning the
 * matching typed array for the first entry whose Name equals the requested name, and builds a
 * matrix register whose cells all hold one given value. Each lookup returns null when the unit,
 * its array or a matching entry is missing, so it can be chained after other null-returning finds.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    internal static class ProdRegsUnitExtensions
    {
        internal static StringProdRegs GetStringProdRegs(this ProdRegsUnit unit, string name)
        {
            StringProdRegs[] source = unit?.StringValue;
            return source == null ? null : Array.Find(source, (StringProdRegs p) => p.Name == name);
        }

        internal static DoubleProdRegs GetDoubleProdRegs(this ProdRegsUnit unit, string name)
        {
            DoubleProdRegs[] source = unit?.DoubleValue;
            return source == null ? null : Array.Find(source, (DoubleProdRegs p) => p.Name == name);
        }

        internal static VectorDoubleProdRegs GetVectorDoubleProdRegs(this ProdRegsUnit unit, string name)
        {
            VectorDoubleProdRegs[] source = unit?.VectorDouble;
            return source == null ? null : Array.Find(source, (VectorDoubleProdRegs p) => p.Name == name);
        }

        /// <summary>
        /// The result keeps the source's row lengths, and only the cell values change: rows of
        /// lengths 3 and 2 with value 0.5 become {0.5, 0.5, 0.5} and {0.5, 0.5}.
        /// </summary>
        internal static MatrixDoubleProdRegs GetMatrixDoubleProdRegsWithThisValueForAllEntries(this MatrixDoubleProdRegs unit, double value)
        {
            MatrixDoubleProdRegs result = unit.Copy();
            result.Value = unit.Value.Select((double[] row) => Enumerable.Range(0, row.Length).Select((int n) => value).ToArray()).ToArray();
            return result;
        }
    }
}
