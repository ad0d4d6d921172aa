namespace Syrora.MpHal.MetaxRuntimeModel.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Converter;

/// <summary>
/// Provides extension methods for creating copies of existing variables.
/// </summary>
public static class VariableSupplementaryExtensions
{
    private static readonly Type TypeOfInt = typeof(int);
    private static readonly Type TypeOfUint = typeof(uint);
    private static readonly Type TypeOfIntArray = typeof(int[]);
    private static readonly Type TypeOfString = typeof(string);
    private static readonly Type TypeOfIntMatrix = typeof(int[][]);
    private static readonly Type TypeOfBool = typeof(bool);

    /// <summary>
    /// Removes all duplicates from the provided variable collection.
    /// </summary>
    /// <param name="variables">Variable collection instance.</param>
    /// <returns>Collection without any duplicates.</returns>
    public static IEnumerable<IVariable> DistinctVariables(this IEnumerable<IVariable> variables)
    {
        // Deduplicates by definition Id, keeping the first occurrence; order is preserved and
        // enumeration is lazy.
        var visitedVariablesIds = new HashSet<int>();
        foreach (var internalVariable in variables.Cast<IInternalVariable>())
        {
            int id = internalVariable.Definition.Id;
            if (visitedVariablesIds.Add(id))
            {
                yield return internalVariable;
            }
        }
    }

    /// <summary>
    /// Copies all compatible variables to a new copy in the specified location.
    /// </summary>
    /// <param name="variables">Collection of variable.</param>
    /// <param name="destination">Target container of the copies.</param>
    /// <returns>A copy of each variable in the source collection, using targeted memory storage.</returns>
    /// <remarks>The variables source must have been allocated using the same memory organization as the destination - e.g. NvRam is copied to NvRam. Verification and default values are always discarded.</remarks>
    public static IEnumerable<IVariable> CopyTo(this IEnumerable<IVariable> variables, 
        IMemoryMapContainer destination)
    {
        ArgumentNullException.ThrowIfNull(destination);
        if (destination is not IInternalMemoryMapContainer intDestination)
        {
            // Containers without internal storage fall back to copying by path into the variable
            // the container already holds.
            return variables.Select(variable => variable.CopyTo(destination)).ToList();
        }

        var destinationStorage = intDestination.StorageCollection;

        var addedVariables= variables
            .Cast<Variable>()
            .Select(variable => variable.CopyTo((IVariableValueStorageCollection)destinationStorage))
            .ToList();

        return addedVariables;
    }

    /// <summary>
    /// Copies all compatible variables to a new container.
    /// </summary>
    /// <param name="variables">Collection of variable.</param>
    /// <param name="source">Target container of the copies.</param>
    /// <remarks>The variables source must have been allocated using the same memory organization as the destination - e.g. NvRam is copied to NvRam. Verification and default values are always discarded.</remarks>
    public static void CopyFrom(this IEnumerable<IVariable> variables,
        IMemoryMapContainer source)
    {
        ArgumentNullException.ThrowIfNull(source);
        if (source is not IInternalMemoryMapContainer intSource)
        {
            throw new ArgumentException("Wrong type", nameof(source));
        }

        var sourceStorage = intSource.StorageCollection;

        foreach (var variable in variables.Cast<Variable>())
        {
            // Each variable is cleared first, then refilled from the same definition read over the
            // source storage.
            variable.CopyFrom(sourceStorage);
        }
    }

    /// <summary>
    /// Merges all compatible variables into a new copy in the specified location.
    /// </summary>
    /// <param name="variables">Collection of variable.</param>
    /// <param name="destination">Target container of the copies.</param>
    /// <returns>A copy of each variable in the source collection, using targeted memory storage.</returns>
    public static IEnumerable<IVariable> MergeTo(this IEnumerable<IVariable> variables,
        IMemoryMapContainer destination)
    {
        ArgumentNullException.ThrowIfNull(destination);

        if (destination is not IInternalMemoryMapContainer intDestination)
        {
            // Same fallback as CopyTo: merge by path into the container's existing variable.
            return variables.Select(variable => variable.MergeTo(destination)).ToList();
        }

        var destinationStorage = intDestination.StorageCollection;

        var addedVariables = variables
            .Cast<IInternalVariable>()
            .Select(variable => variable.MergeTo(destinationStorage))
            .ToList();

        return addedVariables;
    }

    /// <summary>
    /// Pre-analyze if sequence of variables belong to MMI_Parameter or MMI_Config
    /// </summary>
    /// <remarks>reverse engineered from RM2004.33</remarks>
    /// <param name="variables">Collection of variables</param>
    /// <returns>0 if MMI_Parameter, otherwise MMI_Config (1 user, 2 user hi, 255 sw only)</returns>
    /// <remarks>But the most prefered way is to use a mix of both
    /// <br/> 1. RMM dfn
    /// <br/> 2. HIAEatDefinitions.h from a speccific configuration
    /// </remarks>
    /// <example>
    /// <code>
    /// // True -> 0, False -> 1
    /// int preAction = variables.AnalyzePreActions();
    /// </code>
    /// </example>
    public static int AnalyzePreActions(this IEnumerable<IVariable> variables) => variables.Select(variable => ((IInternalVariable)variable).Definition.Access?.Code).Max() ?? 0;

    /// <summary>
    /// Determines whether the variable is a runtime variable.
    /// </summary>
    /// <param name="variable">Variable instance</param>
    /// <returns>True if variable is a runtime variable, otherwise false.</returns>
    [Obsolete("Use Definition.Content == ContentType.Runtime instead")]
    public static bool IsRuntime(this IVariable variable)
    {
        return variable is IInternalVariable internalVariable && internalVariable.Definition.Content == ContentType.Runtime;
    }

    /// <summary>
    /// Fills a variable with random primitive values. Distinct allowed values take priority over
    /// the first range; fragmentedSelection keeps part of the old content.
    /// </summary>
    public static void SetRandomValueOnVariable(this IVariable variable, Random valueGenerator, bool fragmentedSelection = false)
    {
        var internalVariable = (IInternalVariable)variable;
        // When distinct values exist they are picked uniformly and the range is ignored.
        var constraintValues = internalVariable.Definition.Converter.GetDestinctPrimValues().ToList();
        var range = internalVariable.Definition?.Converter?.GetPrimToConvRanges().FirstOrDefault();
        // The range is clamped to int and rounded inward; for a range of 0.5 to 3.7 the picks are
        // 1, 2 or 3. With no range both bounds are 0.
        int minValue = (int)Math.Max(int.MinValue, Math.Ceiling(range?.MinValue ?? 0d));
        // The maximum is capped at int.MaxValue - 1 so that maxValue + 1 cannot overflow in
        // Random.Next.
        int maxValue = (int)Math.Min(int.MaxValue-1, Math.Floor(range?.MaxValue ?? 0d));
        Func<double> getNextValue = () => constraintValues.Any()
            ? constraintValues[valueGenerator.Next(constraintValues.Count)]
            : valueGenerator.Next(minValue, maxValue + 1);

        switch (variable.Dimensions.Length)
        {
            case 0:    //Scalar
                variable.SetPrimValue(getNextValue());
                break;

            case 1:    //List
                var newListValue = Enumerable.Range(1, variable.Count).Select(_ => getNextValue()).ToArray();

                if(fragmentedSelection)
                {
                    newListValue = FragmentizeListValues(variable, valueGenerator, internalVariable, newListValue);
                }

                variable.SetPrimList(newListValue);
                break;

            case 2:    //Table
                // Values are generated as one flat row-major array of Count items, then reshaped;
                // Count must equal RowCount * ColumnCount.
                var tableValues = Enumerable.Range(1, variable.Count).Select(_ => getNextValue()).ToArray();

                if(fragmentedSelection)
                {
                    tableValues = FragmentizeTableValues(variable, valueGenerator, tableValues);
                }

                var newTableValue = new double[internalVariable.Definition.RowCount, internalVariable.Definition.ColumnCount];

                for (int i = 0; i < internalVariable.Definition.RowCount; i++)
                {
                    for (int j = 0; j < internalVariable.Definition.ColumnCount; j++)
                    {
                        // Row-major index: with 3 columns, cell [1, 2] takes element 1 * 3 + 2 =
                        // 5.
                        newTableValue[i, j] = tableValues[i * internalVariable.Definition.ColumnCount + j];
                    }
                }

                variable.SetPrimTable(newTableValue);
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(variable), "The Dimension rank is not recognized.");
        }
    }

    private static double[] FragmentizeTableValues(IVariable variable, Random valueGenerator, double[] newValues)
    {
        // Each cell independently keeps the new or old value with even odds; Cast flattens the old
        // table in row-major order.
        newValues = newValues.Zip(variable.ToPrimTable().Cast<double>(), (d, d1) => valueGenerator.Next(2) == 0 ? d : d1).ToArray();
        return newValues;
    }

    private static double[] FragmentizeListValues(IVariable variable, Random valueGenerator, IInternalVariable internalVariable, double[] newValues)
    {
        // Short lists mix new and old element by element; lists of 40 or more get runs of new
        // values instead.
        const int minimumChunkSizeList = 40;
        if (internalVariable.Count < minimumChunkSizeList)
        {
            newValues = newValues.Zip(variable.ToPrimList(), (d, d1) => valueGenerator.Next(2) == 0 ? d : d1).ToArray();
        }
        else
        {
            int pos = 0;
            int chunk = 0;
            // Nothing after a random end index is changed.
            int endPos = valueGenerator.Next(internalVariable.Count);
            newValues = variable.ToPrimList().Select((oldValue, idx) =>
            {
                if (idx > endPos)
                { // Stop change after next chunk
                    return oldValue;
                }
                if (idx < pos + chunk)
                { // Inside chunk
                    if (idx >= pos)
                    {
                        return newValues[idx];
                    }
                    return oldValue;
                }            // new chunk
                // At each chunk boundary, a new start between the current index and the end is
                // picked and a run length of 1 to 39; indices between are left old.
                pos = valueGenerator.Next(idx, endPos);
                chunk = valueGenerator.Next(1, 40);
                // Random.Next(idx, endPos) returns idx when endPos equals idx, so the chunk starts
                // immediately.
                if (idx >= pos)
                {
                    return newValues[idx];
                }
                return oldValue;
            }).ToArray();
        }
        return newValues;
    }

    /// <summary>
    /// Checks if any of the variables in <paramref name="variables"/> are part of a diet but not copied
    /// </summary>
    /// <remarks>
    /// The purpose is to be a check before using ResolveDietEntries().
    /// All the variables from a memory map can be collected with GetAllVariables from a memory map, eg. <c>memoryMapImage.GetAllVariables(true)</c>
    /// </remarks>
    /// <example><code>
    /// var shortenedList = variableList
    ///     .Where(v => v.SecurityKey == 1 && (v.MemoryTypes.HasFlag(MemoryTypes.NvRam) || v.MemoryTypes.HasFlag(MemoryTypes.VerifyRam)))
    ///     .ToList();
    ///     
    /// if (shortenedList.HasUnresolvedDietEntries())
    /// {
    ///     // Here will be the method call for resolving any diet entries
    /// }
    ///
    /// shortenedList.CopyTo();
    /// </code></example>
    public static bool HasUnresolvedDietEntries(this IEnumerable<IVariable> variables) =>
        variables.Cast<IInternalVariable>().Any(v => v.Definition.GetLocator().DietIndex.HasValue &&
            v.Definition.GetLocator().FileIndex == null);

    /// <summary>
    /// Find and update any "Diet" file key index for all entries in the <paramref name="variables"/> list.
    /// </summary>
    /// <remarks>
    /// This method will only change FileIndex values of any variable where it has a DietIndex
    /// The "DIET" file index is found by going through all the files (inside <paramref name="collection"/> and steps entries), and remember the file index of every entry that has the file name "DietInit.c".
    /// The search for the record keys is based on the order they appear in the "Inits" array (i.e. diet index 0 gets record index 0 in the Metax Diet File).
    /// </remarks>
    /// <param name="variables">Collection of Metax variables (for cast to IInternalVariable</param>
    /// <param name="collection">Collection of tuples with Metax record index and FileKey Value</param>
    public static void ResolveDietEntries(this IVariable[] variables, Tuple<int, int>[] collection)
    {
        // Only variables with a diet index and no file index are touched; existing file indices
        // are kept.
        foreach (var variable in variables)
        {
            var v = ((IInternalVariable)variable).Definition;
            var locator = v.GetLocator();
            if(locator.DietIndex.HasValue)
            {
                if(!locator.FileIndex.HasValue)
                {
                    // Single throws if the diet index has no matching entry or more than one.
                    locator.FileIndex = collection.Single(l => l.Item1 == locator.DietIndex).Item2;
                }
            }
        }
    }

    /// <summary>
    /// Sets value of a Scalar, Vector or Matrix Variable using OfType generic value.
    /// </summary>
    /// <param name="variable">Variable instance.</param>
    /// <param name="value">Scalar, Vector or Matrix value.</param>
    public static void SetPrimValue(this IVariable variable, object value)
    {
        // Dispatches on exact runtime type; subclasses and other numeric types fall through to
        // NotSupportedException, and a null value throws on GetType.
        var type = value.GetType();

        if (type == TypeOfInt || type == TypeOfUint)
        {
            variable.SetPrimValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
        else if (type == TypeOfIntArray)
        {
            var arrayInt = (int[])value;
            var arrayDouble = arrayInt.ToDoubleArray();

            // A shorter array only overwrites the leading elements and leaves the rest; an equal
            // or longer array is passed whole to SetPrimList.
            if (variable.Count > arrayDouble.Length)
            {
                for (int i = 0; i < arrayDouble.Length; i++)
                {
                    variable.SetPrimValue(arrayDouble[i], new[] { i });
                }
            }
            else
            {
                variable.SetPrimList(arrayInt.ToDoubleArray());
            }
        }
        else if (type == TypeOfString)
        {
            variable.SetTextValue((string)value);
        }
        else if (type == TypeOfIntMatrix)
        {
            var matrixInt = (int[][])value;
            variable.SetPrimTable(matrixInt.ToMultidimensionalDoubleArray());
        } 
        else if (type == TypeOfBool)
        {
            variable.SetPrimValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }
        else
        {
            throw new NotSupportedException("The type for hiid property is not supported");
        }
    }

    internal static int GetPhysicalLength(this IVariableDefinition definition)
    {
        // With no distances, or a single zero distance, the length is the extent in bytes;
        // otherwise last distance times total count. Example: distance 16 bits, 10 elements gives
        // 16 * 10 / 8 = 20 bytes.
        return definition.Distances.Length == 0 || (definition.Distances.Length == 1 && definition.Distances[0] == 0)
            ? definition.Extent / 8
            : definition.Distances.Last() * definition.TotalCount / 8;
    }
    
    internal static int GetPhysicalWidth(this IVariableDefinition definition)
    {
        // Width is the innermost extent in bytes; integer division drops a partial byte, so 12
        // bits gives 1.
        return definition.Extents.Length is 0
            ? definition.Extent / 8
            : definition.Extents.Last() / 8;
    }

    internal static void Validate(this IVariableDefinition definition, Syrora.MpHal.LoggingInterface.ILogger logger)
    {
        // Volatile alone only logs; combined with immutable access it is rejected.
        if (definition.Volatile)
        {
            logger?.Debug("Warning: The variable value is volatile and can be modified elsewhere.");
        }

        if (definition.Access != null
            && definition.Access.Immutable
            && definition.Volatile)
        {
            throw new ArgumentException("Variable cannot be immutable and volatile at the same time.");
        }
    }

    /// <summary>
    /// Return dictionary of path and value from variable using the ToPrimValue, ToPrimList and ToPrimTable
    /// </summary>
    /// <param name="variables">Collection of variables</param>
    /// <returns>Use the Dictionary when comparing to the assert file</returns>
    public static Dictionary<string, object> ConvertToDictionary(this IEnumerable<IVariable> variables)
    {
        var dictionary = new Dictionary<string, object>();
        
        foreach (var variable in variables)
        {
            var path = variable.Path;
            
            // Variables of rank above 2 are left out without error; a repeated path throws from
            // Dictionary.Add.
            switch (variable.Dimensions.Length)
            {
                case 0:
                    dictionary.Add(path, variable.ToPrimValue());
                    break;
                case 1:
                    dictionary.Add(path, variable.ToPrimList());
                    break;
                case 2:
                    dictionary.Add(path, variable.ToPrimTable());
                    break;
            }
        }

        return dictionary;
    }

    private static IVariable CopyTo(this IVariable variable, IMemoryMapContainer destination)
    {
        // The target is looked up by path, so source and destination must share path naming.
        var target = destination.SelectVariable(variable.Path);
        variable.CopyTo(target);
        return target;
    }

    private static IVariable CopyTo(this IInternalVariable variable, IVariableValueStorageCollection destination)
    {
        ArgumentNullException.ThrowIfNull(destination);
        var clone = new Variable(variable.Definition, destination);
        variable.CopyTo(clone);
        return clone;
    }

    private static void CopyFrom(this IInternalVariable variable, VariableValueStorageCollection source)
    {
        ArgumentNullException.ThrowIfNull(source);
        var sourceVariable = new Variable(variable.Definition, source);
        // Clearing before copying keeps no stale elements that the source does not hold.
        variable.Clear();
        sourceVariable.CopyTo(variable);
    }

    private static IVariable MergeTo(this IVariable variable, IMemoryMapContainer destination)
    {
        var target = destination.SelectVariable(variable.Path);
        variable.MergeTo(target);
        return target;
    }

    private static IVariable MergeTo(this IInternalVariable variable, VariableValueStorageCollection destination)
    {
        ArgumentNullException.ThrowIfNull(destination);
        var merged = new Variable(variable.Definition, destination);
        variable.MergeTo(merged);
        return merged;
    }
}
