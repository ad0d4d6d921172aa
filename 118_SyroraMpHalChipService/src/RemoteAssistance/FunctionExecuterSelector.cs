/*
 * Base for per-transport lookup tables that map a package's Name to the executer registered under
 * that name. The table is built once in the constructor. Lookups return null for unknown names.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using Syrora.MpHal.ChipService.RemoteAssistance;
using System;
using System.Collections.Generic;
using System.Linq;

internal abstract class FunctionExecuterSelector<TParameter, TExport> : IFunctionExecuterSelector<TParameter>
    where TExport : IFunctionExecuter<TParameter>
{
    private readonly Dictionary<string, IFunctionExecuter<TParameter>> functionExecuters;

    protected FunctionExecuterSelector(IFunctionExecuter<TParameter>[] functionExecuters)
    {
        ArgumentNullException.ThrowIfNull(functionExecuters, nameof(functionExecuters));

        // ToDictionary throws ArgumentException if two executers share a FunctionName, and
        // ArgumentNullException if a name is null.
        this.functionExecuters =
            functionExecuters.ToDictionary(
                lazy => lazy.FunctionName);
    }

    public IFunctionExecuter<TParameter>? GetFunctionExecuter(HalFunctionPackage functionPackage)
    {
        ArgumentNullException.ThrowIfNull(functionPackage, nameof(functionPackage));

        // The default comparer is case-sensitive, and a null Name makes TryGetValue throw
        // ArgumentNullException.
        if (!this.functionExecuters.TryGetValue(functionPackage.Name, out var selectedFunctionExecuter))
        {
            return null;
        }

        return selectedFunctionExecuter;
    }
}
