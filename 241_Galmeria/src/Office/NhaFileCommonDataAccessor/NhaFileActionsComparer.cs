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
            INoahAction item1 = x;
            INoahAction item2 = y;
            int compareValue = 0;

            // The checks are independent and never conflict, because exactly one group relation
            // holds. A lower group gives -1 even when its type rank is higher.
            if (item1.ActionGroup > item2.ActionGroup)
            {
                compareValue = 1;
            }

            if (item1.ActionGroup == item2.ActionGroup &&
                NhaFileActionDataItemConverter.ActionTypeSortMaping[item1.DataTypeCode] > NhaFileActionDataItemConverter.ActionTypeSortMaping[item2.DataTypeCode])
            {
                compareValue = 1;
            }

            // Equal group and equal rank give 0, so actions of different types can still tie if
            // their ranks are equal.
            if (item1.ActionGroup == item2.ActionGroup &&
                NhaFileActionDataItemConverter.ActionTypeSortMaping[item1.DataTypeCode] == NhaFileActionDataItemConverter.ActionTypeSortMaping[item2.DataTypeCode])
            {
                compareValue = 0;
            }

            if (item1.ActionGroup < item2.ActionGroup)
            {
                compareValue = -1;
            }

            if (item1.ActionGroup == item2.ActionGroup &&
                NhaFileActionDataItemConverter.ActionTypeSortMaping[item1.DataTypeCode] < NhaFileActionDataItemConverter.ActionTypeSortMaping[item2.DataTypeCode])
            {
                compareValue = -1;
            }

            return compareValue;
        }
    }
}
