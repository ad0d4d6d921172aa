/*
 * Looks up named production register entries in an array of units in two steps: first the unit
 * whose Name matches, then the entry with a matching Name in that unit's vector-double, double or
 * string array. Each getter returns null when the units array is null, no unit matches, the unit's
 * typed array is null, or no entry matches. SetDoubleProperty builds on the double getter.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    public static class ProdRegsExtensions
    {
        public static VectorDoubleProdRegs? GetVectorDoubleProperty(this ProdRegsUnit[]? units, string unitName, string propertyName)
        {
            if (units == null)
            {
                return null;
            }

            var prodRegs = Array.Find(units, u => u.Name == unitName)?.VectorDouble;

            if (prodRegs == null)
            {
                return null;
            }

            // Array.Find returns the first match, so an entry with a duplicate name after it is
            // never reached.
            return Array.Find(prodRegs, p => p.Name == propertyName);
        }

        public static DoubleProdRegs? GetDoubleProperty(this ProdRegsUnit[]? units, string unitName, string propertyName)
        {
            if (units == null)
            {
                return null;
            }

            var prodRegs = Array.Find(units, u => u.Name == unitName)?.DoubleValue;

            if (prodRegs == null)
            {
                return null;
            }

            return Array.Find(prodRegs, p => p.Name == propertyName);
        }

        /// <summary>
        /// The value is assigned to the entry object the getter found, so the change shows up
        /// inside the units array. A null array, a missing unit or a missing entry changes nothing
        /// and throws nothing.
        /// </summary>
        public static void SetDoubleProperty(this ProdRegsUnit[] units, string unitName, string propertyName, double value)
        {
            var prodRegs = units.GetDoubleProperty(unitName, propertyName);
            if (prodRegs != null)
            {
                prodRegs.Value = value;
            }
        }

        public static StringProdRegs? GetStringProperty(this ProdRegsUnit[]? units, string unitName, string propertyName)
        {
            if (units == null)
            {
                return null;
            }

            var sarr = Array.Find(units, u => u.Name == unitName)?.StringValue;

            if (sarr == null)
            {
                return null;
            }

            return Array.Find(sarr, p => p.Name == propertyName);
        }
    }

}
