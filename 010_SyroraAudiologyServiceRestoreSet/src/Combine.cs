/*
 * Merges a stored set of named settings objects with a new set, matching elements by the `Name`
 * property they expose through reflection. `CombineUnits` first merges the top-level units. It
 * then merges each resulting unit's four value arrays against the unit of the same name in
 * `newUnits`. A name found in both sets keeps the current object, a name found only in the new set
 * takes the new object, and a name found only in the current set is dropped; each kept element is
 * cloned through its own `Copy` method. When a logger is supplied, the removed and added names are
 * logged with the program and unit as a prefix.
 */
using System.Reflection;
using System.Text;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService;

internal static class Combine
{
    public static ProdRegsUnit[] CombineUnits(ProdRegsUnit[]? currentUnits, ProdRegsUnit[] newUnits,
        string                     programName, ILogger? logger)
    {
        ProdRegsUnit[] result = CombineArrays(currentUnits, newUnits, programName, null, logger);

        foreach (ProdRegsUnit targetUnit in result)
        {
            // `Single` throws if `newUnits` contains this name more than once or not at all.
            ProdRegsUnit source = newUnits.Single(unit => unit.Name == targetUnit.Name);
            // Passing the unit name makes the log lines for these inner arrays read "program:
            // unit: type removed/added".
            targetUnit.DoubleValue = CombineArrays(targetUnit.DoubleValue, source.DoubleValue, programName,
                                                   targetUnit.Name, logger);
            targetUnit.MatrixDouble = CombineArrays(targetUnit.MatrixDouble, source.MatrixDouble, programName,
                                                    targetUnit.Name, logger);
            targetUnit.StringValue = CombineArrays(targetUnit.StringValue, source.StringValue, programName,
                                                   targetUnit.Name, logger);
            targetUnit.VectorDouble = CombineArrays(targetUnit.VectorDouble, source.VectorDouble, programName,
                                                    targetUnit.Name, logger);
        }

        return result.ToArray();
    }

    public static T[]? CombineArrays<T>(T[] currentObjects, T[] newObjects, string programName,
        string? unitName, ILogger? logger = null)
    {
        // If either side is null, the new array is returned as is, without copying or logging.
        if (currentObjects == null || newObjects == null)
        {
            return newObjects;
        }

        string[] currentNames = currentObjects.Select(GetName).ToArray();
        string[] newNames     = newObjects.Select(GetName).ToArray();
        var      result       = new List<T>();

        // Except and Intersect are set operations, so duplicate names collapse to one entry and
        // `First` takes the earliest object with that name. Example: current [A, B, C] and new [B,
        // D] give [copy of current B, copy of new D], with C logged as removed and D as added.
        string[] newList = newNames.Except(currentNames).ToArray();

        foreach (string? name in currentNames.Intersect(newNames))
        {
            result.Add(Copy(currentObjects.First(obj => name == GetName(obj))));
        }

        foreach (string? name in newList)
        {
            result.Add(Copy(newObjects.First(obj => name == GetName(obj))));
        }

        if (logger != null)
        {
            // get class name 
            string type = typeof(T).ToString().Split('.').Last();
            LogNames(logger, currentNames, newNames, newList, type, programName, unitName);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Returns null when the runtime type has no public `Name` property, so all such elements share
    /// the null name.
    /// </summary>
    private static string? GetName<T>(T obj)
    {
        PropertyInfo? name = obj.GetType().GetProperty("Name");
        if (name != null)
        {
            return (string?)name.GetValue(obj);
        }

        return null;
    }

    private static T? Copy<T>(T obj)
    {
        // `First` throws when the type has no public method named `Copy`; the first match is
        // invoked with no arguments.
        MethodInfo? method = obj.GetType().GetMethods().First(method => method.Name == "Copy");
        if (method != null)
        {
            return (T?)method.Invoke(obj, null);
        }

        return default;
    }

    private static void LogNames(ILogger logger, IEnumerable<string?> currentNames, IEnumerable<string?> newNames,
        string[]                     namesToAdd, string type, string programName, string? unitName)
    {
        // Only names present in the current set but missing from the new set count as removed;
        // each listed name is followed by ", ".
        string[] namesToDelete = currentNames.Except(newNames).ToArray();
        if (namesToDelete.Any())
        {
            var stringBuilder = new StringBuilder();
            if (programName != null)
            {
                stringBuilder.Append(programName + ": ");
            }

            if (unitName != null)
            {
                stringBuilder.Append(unitName + ": ");
            }

            stringBuilder.Append(type + " removed: ");
            namesToDelete.ForEach(n => stringBuilder.Append(n + ", "));
            logger.LogInformation(stringBuilder.ToString());
        }

        if (namesToAdd.Any())
        {
            var stringBuilder = new StringBuilder();
            if (programName != null)
            {
                stringBuilder.Append(programName + ": ");
            }

            if (unitName != null)
            {
                stringBuilder.Append(unitName + ": ");
            }

            stringBuilder.Append(type + " added: ");
            namesToAdd.ForEach(n => stringBuilder.Append(n + ", "));
            logger.LogInformation(stringBuilder.ToString());
        }
    }
}
