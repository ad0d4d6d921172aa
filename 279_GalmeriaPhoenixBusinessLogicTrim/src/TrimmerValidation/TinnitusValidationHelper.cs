using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Helper class is used to perform some validation operation on given trimmers or trimmer
/// value types.
/// </summary>
internal static class TinnitusValidationHelper
{
    /// <summary>
    /// Finds the string prod regs from the specified sides.
    /// </summary>
    /// <param name="arguments">The arguments.</param>
    /// <param name="programId">The program id.</param>
    /// <param name="sides">The sides.</param>
    /// <param name="unitName">Name of the unit.</param>
    /// <param name="prodRegsName">Name of the prod regs.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException">Requested string prod regs not found for a side.</exception>
    public static IEnumerable<StringProdRegs> FindStringProdRegs(
        TrimmerValidateArguments arguments,
        ProgramId programId,
        IEnumerable<StrictSide> sides,
        string unitName,
        string prodRegsName)
    {
        // One entry per side, in the order the sides are given; an empty sequence returns an empty
        // list.
        var result = new List<StringProdRegs>();
        foreach (var side in sides)
        {
            var versioning = arguments
                .ProdRegs
                .HIProdRegs
                .Value(side)
                .GetProgramProdRegsUnit(programId, unitName)
                .GetStringProdRegs(prodRegsName);
            // Fails on the first side without the requested prod regs, so a partial list is never
            // returned.
            if (versioning == null)
            {
                throw new ArgumentException("Requested string prod regs not found for side: " + side, nameof(arguments));
            }
            result.Add(versioning);
        }
        return result;
    }

    /// <summary>
    /// Strips every locator with this name from the arguments but returns the array as it was
    /// before, so a caller can restore it later.
    /// </summary>
    public static TrimmerLocator[] RemoveLocators(TrimmerValidateArguments arguments, string name)
    {
        // Remove the locator
        var locators = arguments.TrimmersToValidate;
        // A new array is assigned; the returned array is not modified.
        arguments.TrimmersToValidate = locators.Where(item => item.Name != name).ToArray();
        return locators;
    }

    /// <summary>
    /// True only when the program's SignalGeneratorOn value is exactly "On"; a missing value counts
    /// as off.
    /// </summary>
    public static bool IsTinnitusEnabled(SystemProdRegs prodRegs, ProgramId id, StrictSide side)
    {
        return
            prodRegs.HIProdRegs.Value(side)
                .GetProgramProdRegsUnit(id, "TinnitusSound")
                .GetStringProdRegs("SignalGeneratorOn")?.Value == "On";
    }

    /// <summary>
    ///   Helper method to query Instrument selection data to find both strict sides on which the
    ///   given program is supported by the tinnitus-engine.
    /// </summary>
    /// <param name="arguments">Arguments of the locator validation.</param>
    /// <param name="program">Program ID to check.</param>
    /// <param name="tinnitusEngine">Engine to use for checking tinnitus</param>
    /// <returns>List of strict sides that match the given program ID and are supporting tinnitus.</returns>
    public static List<StrictSide> FindTinnitusSupportedSides(
        TrimmerValidateArguments arguments,
        ProgramId program,
        ITinnitusEngine tinnitusEngine)
    {
        // Each strict side is kept only if the engine says its instrument, generation and program
        // template support tinnitus; a program missing on a side passes a null template to the
        // engine.
        return arguments
            .InstrumentSelectionData.StrictSides()
            .Select(side => new
            {
                side,
                template = arguments.InstrumentSelectionData.Value(side).Programs[program]?.ProgramTemplate
            })
            .Select(a => new
            {
                a,
                instrument = arguments.InstrumentSelectionData.Value(a.side).InstrumentKey
            })
            .Select(a => new
            {
                a, generation = arguments.InstrumentSelectionData.Value(a.a.side).InstrumentGeneration
            })
            .Where(a => tinnitusEngine.IsTinnitusSupportedByProgramTemplate(a.a.instrument, a.generation, a.a.a.template))
            .Select(a => a.a.a.side)
            .ToList();
    }
}
