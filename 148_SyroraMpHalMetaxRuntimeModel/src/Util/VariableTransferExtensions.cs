namespace Syrora.MpHal.MetaxRuntimeModel.Util;

using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Physical;

/// <summary>
/// Provides extension methods for transfering variables between physical and logical representations.
/// </summary>
public static class VariableTransferExtensions
{
    /// <summary>
    /// Produces a composition of variables in physical representation as a series of <see cref="PhysicalMemoryBlock"/>.
    /// </summary>
    /// <param name="variable">Variable instance.</param>
    /// <param name="transferValues">If true, values are transferred to the physical representation.</param>
    /// <returns>A collection of <see cref="PhysicalMemoryBlock"/> instances.</returns>
    /// <remarks>Source is always <see cref="Variable"/>.</remarks>
    public static PhysicalMemoryCollection TransferLogicalToPhysical(this IVariable variable, bool transferValues) 
        => ((IEnumerable<IVariable>)new[] { variable }).TransferLogicalToPhysical(transferValues);

    /// <summary>
    /// Produces a composition of variables in physical representation as a series of <see cref="PhysicalMemoryBlock"/>.
    /// </summary>
    /// <param name="variables">Collection of variable.</param>
    /// <param name="transferValues">If true, values are transferred to the physical representation.</param>
    /// <param name="activate">If true, set record selection pointer.</param>
    /// <returns>A collection of <see cref="PhysicalMemoryBlock"/> instances.</returns>
    /// <remarks>Source is always <see cref="IEnumerable{T}"/> of <see cref="Variable"/>.</remarks>
    public static PhysicalMemoryCollection TransferLogicalToPhysical(
        this IEnumerable<IVariable> variables, bool transferValues, bool activate = false)
    {
        // Three passes: all blocks must be added before buffers are sized, and buffers must exist
        // before values are distributed.
        var result = new PhysicalMemoryCollection();
        var variablesList = variables.Cast<IInternalVariable>().ToList();

        // PASS 1: Collect locators and add blocks to the physical memory
        foreach (var variable in variablesList)
        {
            var definition = variable.Definition;
            // A null locator means the variable has no physical placement; it is skipped here and
            // again in pass 3.
            var locator = definition.GetLocator(entry: null, activate: activate);

            if (locator == null)
            {
                continue;
            }

            result.AddBlock(locator, definition.Address, definition.GetPhysicalLength(), definition.GetPhysicalWidth());
        }

        // PASS 2: Initialize memory blocks
        foreach (var memoryBlock in result)
        { 
            memoryBlock.InitializeDataBuffer();
        }

        // PASS 3: Distribute logical values into the physical memory
        if (transferValues)
        {
            foreach (var variable in variablesList)
            {
                // Locator looked up again with the same activate flag, so the skip matches pass 1.
                if (variable.Definition.GetLocator(null, activate) == null)
                {
                    continue;
                }

                result.DistributeLogicalValue(variable, activate: activate);
            }
        }

        return result;
    }

    /// <summary>
    /// Sets the value of a variable using values from a <see cref="PhysicalMemoryCollection"/>.
    /// </summary>
    /// <param name="variable">Variable instance.</param>
    /// <param name="physicalMemory">Collection of <see cref="PhysicalMemoryBlock"/>.</param>
    public static void TransferPhysicalToLogical(this IVariable variable, PhysicalMemoryCollection physicalMemory)
    {
        ArgumentNullException.ThrowIfNull(variable);
        variable.DoTransferPhysicalToLogical(physicalMemory);
    }

    /// <summary>
    /// Sets the value of a variable using values from a <see cref="PhysicalMemoryCollection"/>.
    /// </summary>
    /// <param name="variables">Collection of variable.</param>
    /// <param name="physicalMemory">Collection of <see cref="PhysicalMemoryBlock"/>.</param>
    public static void TransferPhysicalToLogical(this IEnumerable<IVariable> variables, PhysicalMemoryCollection physicalMemory)
    {
        ArgumentNullException.ThrowIfNull(variables);

        foreach (var variable in variables)
        {
           variable.DoTransferPhysicalToLogical(physicalMemory);
        }
    }

    private static void DoTransferPhysicalToLogical(this IVariable variable,
        PhysicalMemoryCollection physicalMemory)
    {
        // Direct cast; a non-internal variable throws InvalidCastException.
        physicalMemory.CombineLogicalValue((IInternalVariable) variable);            
    }
}
