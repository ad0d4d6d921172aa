using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;

/// <summary>
/// Provides access to UDA helper functions for a session.
/// </summary>
public interface IUdaHelperProvider
{
    /// <summary>
    /// Invokes a UDA helper function.
    /// </summary>
    /// <param name="functionInfo">Function metadata containing helper and method.</param>
    /// <param name="input">Optional input parameters.</param>
    /// <returns>Result dictionary with string results (containing "outcome" key for failure).</returns>
    IReadOnlyDictionary<string, object?> ExecuteFunction(
        UdaFunctionInfo functionInfo,
        IReadOnlyDictionary<string, object?> input);
}
