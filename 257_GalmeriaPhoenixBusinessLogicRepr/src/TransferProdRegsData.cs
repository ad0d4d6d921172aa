using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    /// <summary>
    /// Extensions to simplify retaining/transferring of data
    /// </summary>
    public static class TransferProdRegsData
    {
        /// <summary>
        /// Transfers TransferUnit of ProdRegs units. It is assumed that the span of the enumerables of ProdRegs unit all are 
        /// equal to the prescribed ProdRegs span.
        /// </summary>
        /// <param name="sourceUnits">Source units</param>
        /// <param name="destinationUnits">Destination units, which return value of this method is
        /// to be assigned to</param>
        /// <param name="transferCondition">Tells if a unit should be transfered or not. If it is null, the tranferal is always accepted.</param>
        /// <param name="unitName">Name of the units which are to be transfered</param>
        /// <param name="excludeProperties">prodregs which should not be transfered even if within unit definedByCategories</param>
        /// <param name="programId">ProgramId</param>
        /// <returns>Units with transfered values</returns>
        public static TransferLog[] TransferUnit(this IEnumerable<ProdRegsUnit> sourceUnits, ref ProdRegsUnit[] destinationUnits, Func<bool> transferCondition, string unitName, IEnumerable<string> excludeProperties = null, ProgramId? programId = null)
        {
            // Both the fitted and the prescribed unit must exist under this name; if either is
            // missing, nothing is transferred and null is returned rather than an empty log.
            var transferUnits = FindTuple(sourceUnits, destinationUnits, unitName);
            if (transferUnits is null)
            {
                return null;
            }

            // The condition is evaluated only after both units are found, so it is never called
            // for a unit that is absent on either side.
            if (transferCondition is not null && !transferCondition())
            {
                return null;
            }

            var fittedProdRegs = transferUnits.Value.Item1.ProdRegs().ToArray();
            var prescribedProdRegs = transferUnits.Value.Item2.ProdRegs();

            // The count check runs before exclusions are applied, so the two units must match in
            // total size even when some values will be skipped.
            if (fittedProdRegs.Length != prescribedProdRegs.Count())
            {
                throw new ArgumentException("source- and destination units must have same number of prodregs values");
            }

            if (excludeProperties is not null && excludeProperties.Any())
            {
                // Exclusion compares by exact value name; names that match no fitted value are
                // ignored.
                fittedProdRegs = fittedProdRegs.Where(f => !excludeProperties.Contains(f.Name)).ToArray();
            }

            // Each fitted value is written into the prescribed unit by name and yields one log
            // entry, so the result has one entry per transferred value.
            return fittedProdRegs.Select(fv => CopyUnitValue(fv, transferUnits.Value.Item2, programId)).ToArray();
        }

        /// <summary>
        /// Transfers TransferProperties of ProdRegs units. It is assumed that the span of the enumerables of ProdRegs unit all are 
        /// equal to the prescribed ProdRegs span.
        /// </summary>
        /// <param name="sourceUnits">All fitted ProdRegs units</param>
        /// <param name="destinationUnits">Destination units, which return value of this method is
        /// to be assigned to</param>
        /// <param name="transferCondition">Tells if a unit should be transfered or not. If it is null, the tranferal is always accepted.</param>
        /// <param name="unitName">Name of the units which are to be transfered</param>
        /// <param name="programId">programId</param>
        /// <param name="propertyNames">PropertyNames which should be transfered</param>
        /// <returns>Units with transfered values</returns>
        public static TransferLog[] TransferProperties(this IEnumerable<ProdRegsUnit> sourceUnits, ref ProdRegsUnit[] destinationUnits, Func<bool> transferCondition, string unitName, ProgramId? programId, params string[] propertyNames)
        {
            var transferUnits = FindTuple(sourceUnits, destinationUnits, unitName);
            if (transferUnits is null)
            {
                return null;
            }

            if (transferCondition is not null && !transferCondition())
            {
                return null;
            }

            // Requested names missing from the fitted unit are skipped silently, so the log can be
            // shorter than propertyNames.
            var transferedLogRegs = new List<TransferLog>(propertyNames.Length);
            // ToDictionary throws if the fitted unit has two values with the same name, whatever
            // their types.
            Dictionary<string, ProdRegsValue> fittedProdRegs = transferUnits.Value.Item1.ProdRegs().ToDictionary(val => val.Name);

            foreach (var propertyName in propertyNames)
            {
                if (fittedProdRegs.ContainsKey(propertyName))
                {
                    transferedLogRegs.Add(CopyUnitValue(fittedProdRegs[propertyName], transferUnits.Value.Item2, programId));
                }
            }

            return transferedLogRegs.ToArray();
        }

        /// <summary>
        /// Checks if 2 string prodregs have the same value
        /// </summary>
        /// <param name="fittedUnits">Fitted units to check</param>
        /// <param name="prescribedUnits">Prescribed units to check</param>
        /// <param name="unitName">Unit containing the prodreg</param>
        /// <param name="propertyName">Name of the string prodreg</param>
        public static bool AreStringsEqualAndNotNull(
            IEnumerable<ProdRegsUnit> fittedUnits,
            IEnumerable<ProdRegsUnit> prescribedUnits,
            string unitName,
            string propertyName)
        {
            // Single throws if the unit or the string value is missing or duplicated, so both
            // sides must define it exactly once.
            var fittedString = fittedUnits.Single(fu => fu.Name == unitName).StringValue.Single(f => f.Name == propertyName);
            var prescribedString = prescribedUnits.Single(pu => pu.Name == unitName).StringValue.Single(f => f.Name == propertyName);
            // Two null or empty strings count as not equal, so an unset value never matches.
            if (string.IsNullOrEmpty(fittedString.Value) || string.IsNullOrEmpty(prescribedString.Value))
            {
                return false;
            }

            return fittedString.Value.Equals(prescribedString.Value);
        }

        /// <summary>
        /// Gets the current value of the prodreg with type T.
        /// </summary>
        /// <typeparam name="T">Should be one of the supported: string, double, double[] and double[][]</typeparam>
        /// <param name="prodregsUnits">All the units that will be searched</param>
        /// <param name="unitName">Unit name of the prodreg</param>
        /// <param name="propertyName">Name of the prodreg</param>
        /// <returns>The value as typename T</returns>
        /// <exception cref="ArgumentException">Thrown when trying to retrieve an unsupported type.</exception>
        public static T GetProdRegsValue<T>(this IEnumerable<ProdRegsUnit> prodregsUnits, string unitName, string propertyName)
        {
            // Only the unit name must be unique here; the value lookup below also requires exactly
            // one match of the requested type.
            var unit = prodregsUnits.Single(pu => pu.Name == unitName);

            switch (typeof(T))
            {
                case Type _ when typeof(T) == typeof(string): return (T)(object)unit.StringValue.Single(sv => sv.Name == propertyName).Value;
                case Type _ when typeof(T) == typeof(double): return (T)(object)unit.DoubleValue.Single(dv => dv.Name == propertyName).Value;
                case Type _ when typeof(T) == typeof(double[]): return (T)(object)unit.VectorDouble.Single(vd => vd.Name == propertyName).Value;
                case Type _ when typeof(T) == typeof(double[][]): return (T)(object)unit.MatrixDouble.Single(md => md.Name == propertyName).Value;
                // Any other T, such as int or float[], is rejected here even if a value with that
                // name exists.
                default: throw new ArgumentException("Invalid propertyName", nameof(propertyName));
            }
        }

        /// <summary>
        /// Sets the desired prodreg with a specific value.
        /// </summary>
        /// <typeparam name="T">Should be one of the supported: string, double, double[] and double[][]</typeparam>
        /// <param name="prodregsUnits">All the units that contains the prodreg</param>
        /// <param name="unitName">Unit name of the prodreg</param>
        /// <param name="propertyName">Name of the prodreg</param>
        /// <param name="value">New value to set</param>
        public static void SetProdRegsValue<T>(this IEnumerable<ProdRegsUnit> prodregsUnits, string unitName, string propertyName, T value)
        {
            // Throws if no unit or more than one unit has this name.
            var unit = prodregsUnits.Single(pu => pu.Name == unitName);
            unit.SetProdRegsValue(propertyName, value);
        }

        /// <summary>
        /// Sets the desired prodreg with a specific value.
        /// </summary>
        /// <typeparam name="T">Should be one of the supported: string, double, double[] and double[][]</typeparam>
        /// <param name="prodRegs">The unit that contains the prodreg</param>
        /// <param name="propertyName">Name of the prodreg</param>
        /// <param name="value">New value to set</param>
        /// <exception cref="ArgumentException">Thrown when trying to set an unsupported type </exception>
        public static T SetProdRegsValue<T>(this ProdRegsUnit prodRegs, string propertyName, T value)
        {
            switch (typeof(T))
            {
                case Type _ when typeof(T) == typeof(string):
                    // The old value is read before the new one is written, so the caller receives
                    // the value that was replaced.
                    T oldString = (T)(object)prodRegs.StringValue.Single(dv => dv.Name == propertyName).Value;
                    prodRegs.StringValue.Single(sv => sv.Name == propertyName).Value = (string)(object)value;
                    return oldString;
                case Type _ when typeof(T) == typeof(double):
                    T oldDouble = (T)(object)prodRegs.DoubleValue.Single(dv => dv.Name == propertyName).Value;
                    prodRegs.DoubleValue.Single(dv => dv.Name == propertyName).Value = (double)(object)value;
                    return oldDouble;
                case Type _ when typeof(T) == typeof(double[]):
                    // Arrays are copied before replacement, so the returned old value stays valid
                    // even if the array that was set is later modified.
                    T oldDoubleArray = (T)(object)prodRegs.VectorDouble.Single(dv => dv.Name == propertyName).Value.Copy();
                    prodRegs.VectorDouble.Single(sv => sv.Name == propertyName).Value = (double[])(object)value;
                    return oldDoubleArray;
                case Type _ when typeof(T) == typeof(double[][]):
                    T oldDoubleMatrix = (T)(object)prodRegs.MatrixDouble.Single(dv => dv.Name == propertyName).Value.Copy();
                    prodRegs.MatrixDouble.Single(sv => sv.Name == propertyName).Value = (double[][])(object)value;
                    return oldDoubleMatrix;
                // T must be exactly one of the four supported types; a value of the right name but
                // another type is not found here.
                default: throw new ArgumentException("Unsupported propertyName", nameof(propertyName));
            }
        }

        /// <summary>
        /// Writes one fitted value into the destination unit under the same name and logs the value
        /// before and after, tagged with unit, value name and program.
        /// </summary>
        private static TransferLog CopyUnitValue(ProdRegsValue prodregsValue, ProdRegsUnit destinationUnit, ProgramId? programId)
        {
            var log = new TransferLog(destinationUnit.Name, prodregsValue.Name, programId);

            switch (prodregsValue)
            {
                // The pattern match fixes T as string, double, double[] or double[][], matching
                // the cases of SetProdRegsValue.
                case StringProdRegs spr: { var oldString = destinationUnit.SetProdRegsValue(prodregsValue.Name, spr.Value); return log.SetValue(oldString, spr.Value); }
                case DoubleProdRegs dpr: { var oldDouble = destinationUnit.SetProdRegsValue(prodregsValue.Name, dpr.Value); return log.SetValue(oldDouble, dpr.Value); }
                // A copy is stored, so the destination never shares an array with the fitted unit.
                case VectorDoubleProdRegs vpr: { var oldVector = destinationUnit.SetProdRegsValue(prodregsValue.Name, vpr.Value.Copy()); return log.SetValue(oldVector, vpr.Value); }
                case MatrixDoubleProdRegs mpr: { var oldMatrix = destinationUnit.SetProdRegsValue(prodregsValue.Name, mpr.Value.Copy()); return log.SetValue(oldMatrix, mpr.Value); }
                default: throw new ArgumentException("Unknown prodregs type", nameof(prodregsValue));
            }
        }

        internal static (ProdRegsUnit, ProdRegsUnit)? FindTuple(IEnumerable<ProdRegsUnit> fittedEnumerable, IEnumerable<ProdRegsUnit> prescribedEnumerable, string unitName)
        {
            // Returns null when either side lacks the unit, before Single, which would otherwise
            // throw on a missing name.
            if (fittedEnumerable.All(fe => fe.Name != unitName) || prescribedEnumerable.All(pe => pe.Name != unitName))
            {
                return null;
            }

            // Single still throws if one side holds the name more than once.
            return (fittedEnumerable.Single(unit => unit.Name == unitName), prescribedEnumerable.Single(unit => unit.Name == unitName));
        }
    }
}
