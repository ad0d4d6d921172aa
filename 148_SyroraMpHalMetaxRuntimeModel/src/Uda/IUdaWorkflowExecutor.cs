/*
 * Runs a workflow asynchronously, from named inputs to a read-only map of named outputs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    public interface IUdaWorkflowExecutor
    {
        Task<IReadOnlyDictionary<string, object>> ExecuteAsync(IReadOnlyDictionary<string, object> input);
    }
}
