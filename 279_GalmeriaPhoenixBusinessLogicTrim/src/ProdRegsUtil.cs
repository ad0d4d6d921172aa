/*
 * Extension helpers for locating, filtering, checking and overwriting prodregs values. Lookups by
 * locator go through Find, which picks the binaural units or one side's instrument units (general
 * or per program), then matches unit name and prodreg name, throwing on absence unless the locator
 * is optional. SelectProdRegs and GetMissingProdRegs build on that Find. GetProdRegs and its
 * single-result variants filter a flat prodregs collection by name, unit, side and program.
 * UpdateProdRegsValues runs GetProdRegs over the validation arguments' accessible prodregs and
 * writes through SetValue, which dispatches on the runtime type of the new value.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{

    /// <summary>
    /// Utility functions for working with prodregs.
    /// </summary>
    public static class ProdRegsUtil
    {
        /// <summary>
        /// Regex.Escape first makes every metacharacter literal and renders * and ? as \* and \?,
        /// which are then swapped for .* and . respectively; for example "Gain*.x?" becomes
        /// "Gain.*\.x.". No anchors are added, so a caller wanting a whole-string match must add ^
        /// and $ itself.
        /// </summary>
        public static string WildcardToRegex(string pattern)
        {
            // , by escaping stars (*) and question marks (?) first.
            return Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
        }

        /// <summary>
        /// Update parameter aimed to handle TrimmerProdRegsUpdateDatas
        /// it will update the prodregs value defined (with valueName) in unit
        /// it is assumed that only one instrument type has the specific unit & value pair
        /// if so it will only be modified for that instrument type
        /// </summary>
        internal static void UpdateProdRegsValues<T>(this TrimmerValidateArguments arguments, Func<TrimmerValidateArguments, bool> shouldUpdateDelegate, string unit, string valueName, ProgramId programId, T toValue, ILogging logging)
        {
            // The delegate decides from the whole arguments object whether anything happens; when
            // it returns false nothing is changed or logged.
            var shouldUpdate = shouldUpdateDelegate(arguments);

            if (shouldUpdate)
            {
                // Matches every accessible ProdRegsValue with this name and unit for the given
                // program on any side; entries whose locator has no ProgramId match too, because
                // GetProdRegs rejects a program only when both values are set. ToList runs the
                // lazy query once so the same items are both updated and logged.
                var prodRegsValuesToUpdate = arguments.AccessibleProdRegs.GetProdRegs<ProdRegsValue>(valueName, unit, null, programId).ToList();
                if (prodRegsValuesToUpdate.Any())
                {
                    // Every match receives the same value; SetValue throws if toValue is not
                    // string, double, double[] or double[][], or if a match is of a different
                    // prodregs subclass.
                    prodRegsValuesToUpdate.ForEach(prodRegsValue => prodRegsValue.SetValue(toValue));
                    // The side list is only built when debug logging is on, so the string work is
                    // skipped otherwise.
                    if (logging != null && logging.IsDebugEnabled)
                    {
                        var instrumentTypes = string.Join(", ", prodRegsValuesToUpdate.Select(u => u.Locator.Side.ToString()));
                        logging?.Debug($"Forcing {unit}.{valueName} to : {toValue} for sides {instrumentTypes}");
                    }
                }
            }
        }

        /// <summary>
        /// Set value based on value type(string, double, double[], double[][]) of prodReg
        /// Exception thrown if value is not of a supported type
        /// </summary>
        internal static void SetValue<T>(this ProdRegsValue prodRegsValue, T value)
        {
            // Dispatches on the runtime type of value, not on T, and casts the prodreg to the
            // matching subclass, so a string value given to a DoubleProdRegs fails that cast with
            // InvalidCastException. Type patterns never match null, so a null value, like an int
            // such as 5, ends in the default ArgumentException.
            switch (value)
            {
                case string stringValue:
                    ((StringProdRegs)prodRegsValue).Value = (string)Convert.ChangeType(value, typeof(string));
                    break;
                case double _:
                    ((DoubleProdRegs)prodRegsValue).Value = (double)Convert.ChangeType(value, typeof(double));
                    break;
                case double[] _:
                    ((VectorDoubleProdRegs)prodRegsValue).Value = (double[])Convert.ChangeType(value, typeof(double[]));
                    break;
                case double[][] _:
                    ((MatrixDoubleProdRegs)prodRegsValue).Value = (double[][])Convert.ChangeType(value, typeof(double[][]));
                    break;
                default:
                    throw new ArgumentException("Wrong prodregs type");
            }
        }

        [Pure]
        public static bool IsQueryable(this string queryCandidate, TrimmerLocator locatorCandidate)
        {
            // Returns false in one case only: the locator is not valid, the query is not the "*"
            // catch-all, side, scope, program slot and name are all unset, and the unit is empty
            // as well. An invalid locator with any other field set still counts as queryable.
            if (locatorCandidate.IsValid())
            {
                return true;
            }
            if (queryCandidate.Equals("*")) // Catch all wildcard
            {
                return true;
            }
            if (locatorCandidate.Side == null
                && locatorCandidate.Scope == null
                && locatorCandidate.ProgramSlot == null
                && string.IsNullOrEmpty(locatorCandidate.Name))
            {
                return !string.IsNullOrEmpty(locatorCandidate.Unit); // Wildcard sub query (e.g. Materialized prodrefs).
            }
            return true;
        }

        public static Func<ProgramSlot, bool> ProgramSlotDefined()
        {
            // Accepts only real program slots and rejects Undefined and Bypass.
            return p => p != ProgramSlot.Undefined && p != ProgramSlot.Bypass;
        }

        public static List<ProdRegsValue> SelectProdRegs(this SystemProdRegs systemProdRegs, IEnumerable<HiProdRegsLocator> prodRegLocators)
        {
            var selectedProdRegs = new List<ProdRegsValue>();
            var list = new List<HiProdRegsLocator>();
            // Keeps found prodregs in input order and gathers every required locator that yields
            // null, so all of them are reported in one exception; optional locators that find
            // nothing are dropped silently.
            foreach (var prodRegLocator in prodRegLocators)
            {
                // With a required locator, the First call inside Find already throws when the unit
                // or prodreg name is absent, so null here comes from a side that has no instrument
                // prodregs.
                var prodRegs = systemProdRegs.Find(prodRegLocator);
                if (prodRegs != null)
                {
                    selectedProdRegs.Add(prodRegs);
                }
                else if (!prodRegLocator.Optional)
                {
                    list.Add(prodRegLocator);
                }
            }

            if (list.Any())
            {
                throw new InvalidOperationException("The following ProdRegs were not found: " + string.Join(", ", list));
            }

            return selectedProdRegs;

        }

        public static IReadOnlyList<HiProdRegsLocator> GetMissingProdRegs(this SystemProdRegs systemProdRegs, IEnumerable<HiProdRegsLocator> prodRegLocators)
        {
            var missingRequiredProdRegs = new List<HiProdRegsLocator>();
            foreach (var prodRegLocator in prodRegLocators)
            {
                if (prodRegLocator.Optional)
                {
                    continue; // Optional prodregs are always considered existing.
                }

                // Cloning as optional makes Find use FirstOrDefault, so absence comes back as null
                // instead of the exception First would throw, and every missing locator can be
                // collected.
                var prodRegs = systemProdRegs.Find(prodRegLocator.CloneWithOptional(true)); // Find both existing and not-existing prodregs
                if (prodRegs == null)
                {
                    missingRequiredProdRegs.Add(prodRegLocator);
                }
            }

            return missingRequiredProdRegs;
        }

        [CanBeNull]
        public static ProdRegsValue Find([NotNull] this SystemProdRegs systemProdRegs, StrictSide side, ProgramSlot programSlot, string unitName, string prodRegName, bool optional = false)
        {
            // The slot must be Program1 to Program4; any other slot makes ProgramSlotToProgramId
            // throw ArgumentException before the lookup runs.
            var locator = new HiProdRegsLocator(
                SystemPart.Instrument,
                side,
                ProgramSlotToProgramId(programSlot),
                unitName,
                prodRegName,
                optional);

            return systemProdRegs.Find(locator);
        }

        [CanBeNull]
        public static ProdRegsValue Find([NotNull] this SystemProdRegs systemProdRegs, StrictSide side, string unitName, string prodRegName)
        {
            // A null program id makes Find search the side's general units; the locator is
            // required, so an absent unit or name throws instead of returning null.
            var locator = new HiProdRegsLocator(
                SystemPart.Instrument,
                side,
                null,
                unitName,
                prodRegName,
                false);

            return systemProdRegs.Find(locator);
        }

        /// <summary>
        /// Finds materialized prodregs
        /// </summary>
        [CanBeNull]
        public static ProdRegsValue Find([NotNull] this SystemProdRegs systemProdRegs, [NotNull] HiProdRegsLocator locator)
        {
            var scope = locator.Scope;

            // A null scope, or a scope other than Binaural or Instrument, falls through to the
            // InvalidOperationException below.
            if (scope != null)
            {
                switch (scope.Value)
                {
                    case SystemPart.Binaural:
                        return Find(systemProdRegs.BinauralUnits, locator);
                    case SystemPart.Instrument:
                        var hiProdRegs = systemProdRegs.HIProdRegs.Value(locator.Side.Value);
                        // A side without prodregs yields null even for a required locator.
                        if (hiProdRegs == null)
                        {
                            return null;
                        }
                        // A program id selects that program's units; without one, the side's
                        // general units are searched.
                        var units = locator.ProgramId != null ? hiProdRegs[locator.ProgramId.Value].ProgramUnits : hiProdRegs.GeneralUnits;
                        return Find(units, locator);
                }
            }

            throw new InvalidOperationException(
                string.Format(CultureInfo.InvariantCulture, "Unsupported locator.Scope:{0}", locator.Scope));
        }

        public static ProgramId ProgramSlotToProgramId(this ProgramSlot programSlot)
        {
            // Maps each slot to the program of the same position; Undefined, Bypass and every
            // other slot throw.
            switch (programSlot)
            {
                case ProgramSlot.Program1:
                    return ProgramId.Program1;
                case ProgramSlot.Program2:
                    return ProgramId.Program2;
                case ProgramSlot.Program3:
                    return ProgramId.Program3;
                case ProgramSlot.Program4:
                    return ProgramId.Program4;
                default:
                    throw new ArgumentException($"Unexpected value for programSlot='{programSlot}'");
            }
        }

        public static ProgramId? ProgramSlotToProgramId(this ProgramSlot? programSlot)
        {
            // Lets an absent slot stay absent, meaning no program, instead of throwing.
            if (programSlot.HasValue)
            {
                return ProgramSlotToProgramId(programSlot.Value);
            }

            return null;
        }

        public static bool AreValuesEqual(this ProdRegsValue left, ProdRegsValue right)
        {
            // Two nulls count as equal and a null left never equals a non-null right; a non-null
            // left defers to ValueEquals, which decides about a null right.
            if (left is null) return right is null;
            return left.ValueEquals(right);
        }

        /// <summary>
        /// Throws an exception when values are not identical.
        /// </summary>
        public static string GetUniqueValue(this IEnumerable<StringProdRegs> prodRegs)
        {
            // Distinct leaves exactly one value only when every prodreg agrees; an empty input
            // gives zero values and throws too. For "a", "a", "b" two values remain, and the
            // message lists each locator with its value.
            var values = prodRegs.Select(pr => pr.Value).Distinct().ToArray();
            if (values.Length != 1)
            {
                throw new InvalidOperationException($"Expected ProdRegs to have the same value but encountered different: {string.Join("; ", prodRegs.Select(pr => $"{pr.Locator}: {pr.Value}"))}");
            }
            return values[0];
        }

        /// <summary>
        /// Throws an exception when values are not identical.
        /// </summary>
        public static double GetUniqueValue(this IEnumerable<DoubleProdRegs> prodRegs)
        {
            // The same rule for doubles, compared by exact equality: 1.0 and 1.0000001 count as
            // different values.
            var values = prodRegs.Select(pr => pr.Value).Distinct().ToArray();
            if (values.Length != 1)
            {
                throw new InvalidOperationException($"Expected ProdRegs to have the same value but encountered different: {string.Join("; ", prodRegs.Select(pr => $"{pr.Locator}: {pr.Value}"))}");
            }
            return values[0];
        }

        /// <summary>
        /// Get ProdRegs by prodreg name from a prodreg collection.
        /// </summary>
        /// <typeparam name="TProdReg">Use ProdRegsValue to get all types of prodregs back.</typeparam>
        public static IEnumerable<TProdReg> GetProdRegsByName<TProdReg>(this IEnumerable<TProdReg> prodRegs, string name) where TProdReg : ProdRegsValue
        {
            // Lazy filter using ordinal, case-sensitive string equality.
            var selected = prodRegs.Where(p => p.Name == name);
            return selected;
        }

        /// <summary>
        /// Get ProdRegs by prodreg name, unit, side and program from a prodreg collection.
        /// </summary>
        /// <typeparam name="TProdReg">Use ProdRegsValue to get all types of prodregs back.</typeparam>
        public static IEnumerable<TProdReg> GetProdRegs<TProdReg>(this IEnumerable<ProdRegsValue> prodRegs, string name = null, string unit = null, StrictSide? side = null, ProgramId? program = null)
            where TProdReg : ProdRegsValue
        {
            // Iterator method: nothing runs until enumeration, and the filters run again on each
            // enumeration. OfType drops prodregs that are not TProdReg.
            IEnumerable<TProdReg> selected = prodRegs.OfType<TProdReg>();
            if (name != null)
            {
                selected = selected.Where(p => p.Name == name);
            }
            foreach (var p in selected)
            {
                // A null or empty unit matches all units. The side and program filters reject only
                // when both the filter and the locator carry a value and they differ, so prodregs
                // without a side or program pass. Asking for one side returns that side's entries
                // and the side-less ones, but not the other side's.
                if (string.IsNullOrEmpty(unit) || p.Locator.Unit == unit)
                {
                    if (side != null && p.Locator.Side != null)
                    {
                        if (p.Locator.Side != side)
                        {
                            continue;
                        }
                    }
                    if (program != null && p.Locator.ProgramId != null)
                    {
                        if (p.Locator.ProgramId != program)
                        {
                            continue;
                        }
                    }
                    yield return p;
                }
            }
        }

        public static TProdReg GetProdRegIfPossible<TProdReg>(this IEnumerable<ProdRegsValue> prodRegs, string name = null, string unit = null,
            StrictSide? side = null, ProgramId? program = null, bool takeAny = true)
            where TProdReg : ProdRegsValue
        {
            var result = prodRegs.GetProdRegs<TProdReg>(name, unit, side, program).ToArray();
            // Returns the first match when there is exactly one, or when there are several and
            // takeAny is true; zero matches, or several with takeAny false, give null.
            if (result.Length == 1 || (result.Length > 1 & takeAny))
            {
                return result[0];  // return first if only one
            }

            return null;
        }

        public static TProdReg GetProdReg<TProdReg>(this IEnumerable<ProdRegsValue> prodRegs, string name = null, string unit = null,
            StrictSide? side = null, ProgramId? program = null)
            where TProdReg : ProdRegsValue
        {
            var result = prodRegs.GetProdRegs<TProdReg>(name, unit, side, program).ToArray();
            // Zero matches and several matches both throw, with the count in the message.
            if (result.Length != 1)
            {
                throw new InvalidOperationException($"{nameof(GetProdReg)}({name}, {unit}, {side}, {program}): Expected to find an unique value, but found {result.Length}");
            }

            return result[0];  // safe to return first
        }

        private static ProdRegsValue Find(this IEnumerable<ProdRegsUnit> units, HiProdRegsLocator locator)
        {
            // The unit is matched by name first, then the prodreg by name inside it; an optional
            // locator turns either absence into null, a required one into the exception from
            // First.
            var unit = units.OptionalFirst(u => u.Name == locator.Unit, locator.Optional);
            if (unit == null)
            {
                return null;
            }

            return unit.ProdRegs().OptionalFirst(p => p.Name == locator.Name, locator.Optional);
        }

        private static T OptionalFirst<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate, bool isOptional)
        {
            // FirstOrDefault returns default, null for reference types, where First throws
            // InvalidOperationException when nothing matches.
            return isOptional ? enumerable.FirstOrDefault(predicate) : enumerable.First(predicate);
        }
    }
}
