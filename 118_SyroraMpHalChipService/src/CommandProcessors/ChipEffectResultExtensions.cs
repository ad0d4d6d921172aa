using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using JetBrains.Annotations;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// Chip effect result extensions.
    /// ChipEffectResults are the values that are set on the NHI and these results will impact the state of the hearing instrument.
    /// </summary>
    [UsedImplicitly]
    internal class ChipEffectResultExtensions : IChipEffectResultExtensions
    {
        private readonly IDetectRamChanges detectRamChanges;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChipEffectResultExtensions"/> class.
        /// </summary>
        public ChipEffectResultExtensions()
        {
            detectRamChanges = new DetectRamChanges();
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<IVariable> CollectVariables(IMemoryMapContainer container, IEnumerable<ChipEffectResult> chipEffectResults, CollectVariableType variableType)
        {
            var comparer = new ParameterTypeComparer();

            // Sorting comes before value assignment: control-vector entries are set first, then
            // content in scope order (none, GENERAL, BOOT, PROGRAM, GROUP) and record order. Any
            // other scope name makes the comparer throw, before any value is set.
            var orderedEnumerable = chipEffectResults.OrderBy(p => p, comparer);

            // Each variable is initialized, which writes its value, before the filter runs, so
            // results left out by the filter have still changed the container.
            return orderedEnumerable
                .Select(p => InitializeChipVariable(container, p))
                .Where(v => FilterVariable(v, variableType))
                .DistinctVariables()
                .ToList();
        }

        /// <summary>
        /// Initializes a chip variable with the MemoryMapContainer and the chipEffect values.
        /// </summary>
        /// <param name="container">The Memory model.</param>
        /// <param name="chipEffect">The chip effect.</param>
        /// <returns>IVariable.</returns>
        /// <exception cref="ArgumentException">Unknown chip parameter type.</exception>
        private static IVariable InitializeChipVariable(IMemoryMapContainer container, ChipEffectResult chipEffect)
        {
            var name = GetPath(chipEffect.Name, chipEffect.Region);

            // A scope name that does not parse falls back to Undefined instead of failing.
            var chipScope = Enum.TryParse<ScopeTypes>(chipEffect.Scope, out var s)
                ? s
                : ScopeTypes.Undefined;

            switch (chipEffect.ParameterType)
            {
                case "Control":
                {
                    // A blank scope record selects the whole scope, otherwise the named record
                    // within it.
                    ILogicalControlVectorMemoryView controlVectorMemoryView = string.IsNullOrWhiteSpace(chipEffect.ScopeRecord) ? container.Scope[chipScope] : container.Scope[chipScope, chipEffect.ScopeRecord];

                    var cv = controlVectorMemoryView.ControlVector;

                    if (chipEffect.Value is int intValue)
                    {
                        cv[name] = intValue;
                    }
                    else if (chipEffect.Value is double doubleValue)
                    {
                        // Doubles are rounded to the nearest integer, with halves going to even
                        // (2.5 becomes 2, 3.5 becomes 4); an out-of-range double throws
                        // OverflowException.
                        cv[name] = Convert.ToInt32(doubleValue, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        throw new InvalidOperationException("Invalid type!");
                    }

                    return cv.GetControlVariable(name);
                }

                case "Content":
                {
                    IVariable variable;
                    // Content with no scope is looked up on the whole container, whereas control
                    // entries always go through a scope, Undefined included.
                    if (string.IsNullOrWhiteSpace(chipEffect.Scope))
                    {
                        variable = ((ILogicalMemoryView)container).SelectVariable(name);
                    }
                    else
                    {
                        ILogicalControlVectorMemoryView memoryView = string.IsNullOrWhiteSpace(chipEffect.ScopeRecord)
                            ? container.Scope[chipScope]
                            : container.Scope[chipScope, chipEffect.ScopeRecord];
                        variable = ((ILogicalMemoryView)memoryView).SelectVariable(name);
                    }

                    // Strings are treated as enum names and anything else as a primitive, so the
                    // unsupported-format branch cannot be reached from ExtractFormat.
                    GetSetValues getSetValues = ExtractFormat(chipEffect.Value)
                    switch
                    {
                        ValueFormat.Primitive => new PrimitiveGetSetValues(),
                        ValueFormat.Enum => new EnumGetSetValues(),
                        _ => throw new InvalidDataException("The format is not supported."),
                    };

                    getSetValues.SetValue(variable, chipEffect.Value);

                    return variable;
                }

                default:
                    throw new ArgumentException("Unknown chip parameter type");
            }
        }

        /// <summary>
        /// Filter a variable depending on the variable type.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="variableType">The variable type that will be included.</param>
        /// <returns>True if variable should be included otherwise false.</returns>
        private bool FilterVariable(IVariable variable, CollectVariableType variableType)
        {
            switch (variableType)
            {
                case CollectVariableType.Ram:
                    return detectRamChanges.IsRamVariable(variable);
                case CollectVariableType.Nvram:
                    return !detectRamChanges.IsRamVariable(variable);
                case CollectVariableType.All:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException(nameof(variableType));
            }
        }

        /// <summary>
        /// Find the full name for the path in the memory map.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="region">The region.</param>
        /// <returns>Full name of the variable.</returns>
        private static string GetPath(string name, string region)
        {
            // Region and name are joined with a dot, for example region "a" and name "b" give
            // "a.b"; a blank region leaves the name unchanged.
            return string.IsNullOrWhiteSpace(region) ? name : region + "." + name;
        }

        /// <summary>
        /// Find which format the value uses.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>ValueFormat.</returns>
        private static ValueFormat ExtractFormat(object value)
        {
            return value is string
                ? ValueFormat.Enum
                : ValueFormat.Primitive;
        }

        /// <summary>
        /// The parameter type comparer.
        /// </summary>
        private class ParameterTypeComparer : IComparer<ChipEffectResult>
        {
            /// <summary>
            /// Compares the specified x.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            /// <returns>Compared chip effects.</returns>
            public int Compare(ChipEffectResult x, ChipEffectResult y)
            {
                // Control sorts before any other parameter type. Two entries of different types
                // that are both not Control each return 1, so their order is not consistent; a
                // null ParameterType on x throws.
                if (string.Equals(x.ParameterType, y.ParameterType))
                {
                    return ComparedScopeAndRecord(x, y);
                }

                return x.ParameterType.Equals("Control") ? -1 : 1;
            }

            /// <summary>
            /// Compared the scope and record.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            /// <returns>Compared chip records.</returns>
            private int ComparedScopeAndRecord(ChipEffectResult x, ChipEffectResult y)
            {
                var scopeCompare = ScopeToInt(x.Scope).CompareTo(ScopeToInt(y.Scope));

                return scopeCompare != 0 ? scopeCompare : string.CompareOrdinal(x.ScopeRecord, y.ScopeRecord);
            }

            /// <summary>
            /// Converts a scope to integer.
            /// </summary>
            /// <param name="scope">The scope.</param>
            /// <returns>Integer for the specific scope.</returns>
            /// <exception cref="ArgumentOutOfRangeException">Unknown scope.</exception>
            private int ScopeToInt(string scope)
            {
                // A null or blank scope sorts before every named scope; names are matched without
                // regard to case.
                return string.IsNullOrWhiteSpace(scope) ? -1 : scope.ToUpperInvariant() switch
                {
                    "GENERAL" => 0,
                    "BOOT" => 1,
                    "PROGRAM" => 2,
                    "GROUP" => 3,
                    _ => throw new ArgumentOutOfRangeException(nameof(scope)),
                };
            }
        }
    }
}
