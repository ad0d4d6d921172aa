/*
 * Pairs a multi-dimensional index with its row-major flat position.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal struct Indexes
    {
        internal readonly int[] Index;

        internal readonly int FlattenIndex;


        internal Indexes(int[] indexes, int[] dimensions)
        {
            Index = indexes;
            // Computed once from the array's contents at construction. Index keeps the same array
            // reference, so later changes to that array do not update FlattenIndex.
            FlattenIndex = IndexesCalculator.CalculateIndex(indexes, dimensions);
        }
    }
}
