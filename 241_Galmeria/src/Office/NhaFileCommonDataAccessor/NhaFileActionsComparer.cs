using System.Collections.Generic;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Orders actions by ActionGroup, then by the rank ActionTypeSortMaping gives each
    /// DataTypeCode. A DataTypeCode missing from that mapping makes the indexer throw.
    /// </summary>
    class NhaFileActionsComparer : IComparer<INoahAction>
    {
        /// <summary>
        /// This is an implementation of IComparer<INoah Action>
        /// Returns -1 if "x" is to be placed before "y"
        /// Returns 1 if "x" is to be placed after "y"
        /// Returns 0 they are of the same type.
        /// </summary>
        public int Compare(INoahAction x, INoahAction y)
        {
            int compareValue = 0;

            // The checks are independent and never conflict, because exactly one group relation
            // holds. A lower group gives -1 even when its type rank is higher.
            if (x.ActionGroup > y.ActionGroup)
            {
                compareValue = 1;
            }

            if (x.ActionGroup == y.ActionGroup &&
                NhaFileActionDataItemConverter.ActionTypeSortMaping[x.DataTypeCode] > NhaFileActionDataItemConverter.ActionTypeSortMaping[y.DataTypeCode])
            {
                compareValue = 1;
            }

            // Equal group and equal rank give 0, so actions of different types can still tie if
            // their ranks are equal.
            if (x.ActionGroup == y.ActionGroup &&
                NhaFileActionDataItemConverter.ActionTypeSortMaping[x.DataTypeCode] == NhaFileActionDataItemConverter.ActionTypeSortMaping[y.DataTypeCode])
            {
                compareValue = 0;
            }

            if (x.ActionGroup < y.ActionGroup)
            {
                compareValue = -1;
            }

            if (x.ActionGroup == y.ActionGroup &&
                NhaFileActionDataItemConverter.ActionTypeSortMaping[x.DataTypeCode] < NhaFileActionDataItemConverter.ActionTypeSortMaping[y.DataTypeCode])
            {
                compareValue = -1;
            }

            return compareValue;
        }
    }
}
