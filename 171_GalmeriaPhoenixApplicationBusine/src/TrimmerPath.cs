/*
 * Builds trimmer path strings and reads their parts, handing construction and parsing to
 * TrimmerPathHelper. GetPart maps a TrimmerPathKey to the label the paths are written with. Every
 * matcher, and the lookups built on them, rests on GetPart. The IsMatchingTrimmerPath overloads
 * compare side by enum name, program slot by locator name, and unit and name exactly.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static partial class TrimmerPath
{
    /// <summary>
    /// This is the wildcard part value. IsStar lets side lookups accept a path written for all
    /// sides.
    /// </summary>
    private const string Star = "*";

    /// <summary>
    /// Sets all five parts. Null arguments are passed on unchanged, and TrimmerPathHelper decides
    /// what they mean.
    /// </summary>
    public static string Create(
        SystemPart? systemPart,
        StrictSide? side,
        ProgramSlot? programSlot,
        string unitName,
        string trimmerName)
    {
        return TrimmerPathHelper.Create(systemPart, side, programSlot, unitName, trimmerName);
    }

    /// <summary>
    /// Every trimmer of the unit in the program (the name part is "*").
    /// </summary>
    public static string Create(
        SystemPart? systemPart,
        StrictSide? side,
        ProgramSlot? programSlot,
        string unitName)
    {
        return TrimmerPathHelper.Create(systemPart, side, programSlot, unitName, null);
    }

    /// <summary>
    /// This overload has no program slot argument, unlike the five-part one.
    /// </summary>
    public static string Create(
        SystemPart? systemPart,
        StrictSide? side,
        string unitName,
        string trimmerName)
    {
        return TrimmerPathHelper.Create(systemPart, side, unitName, trimmerName);
    }

    /// <summary>
    /// A trimmer of every side that is not program specific.
    /// </summary>
    public static string Create(SystemPart? systemPart, string unit, string name)
    {
        return TrimmerPathHelper.Create(systemPart, null, unit, name);
    }

    /// <summary>
    /// Binaural paths take no side argument.
    /// </summary>
    public static string CreateBinaural(
        SystemPart? systemPart,
        ProgramSlot? programSlot,
        string unitName = null,
        string? trimmerName = null)
    {
        return TrimmerPathHelper.CreateBinaural(systemPart, programSlot, unitName, trimmerName);
    }

    public static string CreateBinaural(
        SystemPart? systemPart,
        string unitName = null,
        string? trimmerName = null)
    {
        return TrimmerPathHelper.CreateBinaural(systemPart, unitName, trimmerName);
    }

    /// <summary>
    /// The part labels the paths are written with, by key value (the key enum has other names for the same values).
    /// </summary>
    private static readonly string[] PartLabels = { "SystemPart", "Side", "ProgramSlot", "Unit", "Name" };

    /// <summary>
    /// Indexes PartLabels by the key's integer value, so key value 3 reads the part labelled Unit.
    /// A key outside 0 to 4 throws IndexOutOfRangeException.
    /// </summary>
    public static string GetPart(this string path, TrimmerPathKey pathKey)
    {
        return TrimmerPathHelper.GetPart(path, PartLabels[(int)pathKey]);
    }

    /// <summary>
    /// Uses ordinal string equality with the wildcard, so a null value gives false.
    /// </summary>
    public static bool IsStar(string value)
    {
        return value == Star;
    }

    /// <summary>
    /// The name part must be one of trimmerNames, so an empty list never matches. For example, a
    /// path with side Left and unit VolumeControl, checked with side Right, gives false.
    /// </summary>
    public static bool IsMatchingTrimmerPath(string trimmerPath, StrictSide side, ProgramSlot programSlot, string trimmerUnit, params string[] trimmerNames)
    {
        var trimmerName = GetPart(trimmerPath, TrimmerPathKey.Name);

        return GetPart(trimmerPath, TrimmerPathKey.Side) == side.ToString() &&
               GetPart(trimmerPath, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
               GetPart(trimmerPath, TrimmerPathKey.Unit) == trimmerUnit &&
               trimmerNames.Contains(trimmerName);
    }

    /// <summary>
    /// Compares side, unit and name, so a path from any program slot can match.
    /// </summary>
    public static bool IsMatchingTrimmerPath(string trimmerPath, StrictSide side, string trimmerUnit, params string[] trimmerNames)
    {
        var trimmerName = GetPart(trimmerPath, TrimmerPathKey.Name);

        return GetPart(trimmerPath, TrimmerPathKey.Side) == side.ToString() &&
               GetPart(trimmerPath, TrimmerPathKey.Unit) == trimmerUnit &&
               trimmerNames.Contains(trimmerName);
    }

    /// <summary>
    /// Only the unit and name are compared; side and program slot are ignored.
    /// </summary>
    public static bool IsMatchingTrimmerPath(string trimmerPath, string trimmerUnit, params string[] trimmerNames)
    {
        var trimmerName = GetPart(trimmerPath, TrimmerPathKey.Name);

        return GetPart(trimmerPath, TrimmerPathKey.Unit) == trimmerUnit &&
               trimmerNames.Contains(trimmerName);
    }

    /// <summary>
    /// Compares unit, slot and name, so a path for any side can match.
    /// </summary>
    public static bool IsMatchingTrimmerPath(string trimmerPath, ProgramSlot programSlot, string trimmerUnit, params string[] trimmerNames)
    {
        var trimmerName = GetPart(trimmerPath, TrimmerPathKey.Name);

        return GetPart(trimmerPath, TrimmerPathKey.Unit) == trimmerUnit &&
               GetPart(trimmerPath, TrimmerPathKey.ProgramSlot) == programSlot.ToLocatorName() &&
               trimmerNames.Contains(trimmerName);
    }
}
