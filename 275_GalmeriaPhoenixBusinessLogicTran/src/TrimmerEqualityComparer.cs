/*
 * Abstract comparer that treats two trimmer items as equal when their locators name the same
 * trimmer, mapped through a program transfer map, and the subclass's ValuesMatch agrees. Locators
 * must match on name, scope, side and unit. Either both lack a program slot, or the second item's
 * slot, mapped from source to target, equals the first item's slot.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    using System.Collections.Generic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

    internal abstract class TrimmerEqualityComparer<T> : IEqualityComparer<T>
    {
        protected ProgramTransferMap Map;

        protected abstract TrimmerLocator ExtractLocator(T item);

        protected abstract bool ValuesMatch(T x, T y);

        protected TrimmerEqualityComparer(ProgramTransferMap map)
        {
            this.Map = map;
        }

        private bool LocatorsMatch(T comparedTo, T obj)
        {
            return LocatorsMatch(this.ExtractLocator(comparedTo), this.ExtractLocator(obj));
        }

        private bool LocatorsMatch(TrimmerLocator comparedTo, TrimmerLocator obj)
        {
            if (obj == null || comparedTo == null)
            {
                return obj == null && comparedTo == null;
            }

            if (obj.Name == comparedTo.Name &&
                obj.Scope == comparedTo.Scope &&
                obj.Side == comparedTo.Side &&
                obj.Unit == comparedTo.Unit)
            {
                // The order matters: in Equals(x, y) the slot of y is mapped as a source program.
                // Example: if the map sends P2 to P3, x on P3 and y on P2 match, but swapping them
                // may not.
                if (obj.ProgramSlot != null && comparedTo.ProgramSlot != null)
                {
                    return this.Map.GetTargetProgramFromSource(obj.ProgramSlot.Value.ToProgramId()) == comparedTo.ProgramSlot.Value.ToProgramId();
                }
                else
                {
                    return obj.ProgramSlot == null && comparedTo.ProgramSlot == null;
                }
            }
            else
            {
                return false;
            }
        }

        public bool Equals(T x, T y)
        {
            return this.LocatorsMatch(x, y) && this.ValuesMatch(x, y);
        }

        public int GetHashCode(T obj)
        {
            // Return -1 so that Equals is always called
            return -1;
        }
    }
}
