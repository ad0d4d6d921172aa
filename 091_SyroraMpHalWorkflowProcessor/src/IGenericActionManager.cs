/*
 * For each session and port, lists available actions, creates request builders and invokes batches
 * of requests, returning a response array for each call.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.WorkflowProcessor
{
    public interface IGenericActionManager
    {
        Task<ActionResponse[]> InvokeActionsAsync(string sessionId, string port, ActionRequest[] actionRequests);
        ActionCatalog GetActionCatalog(string sessionId, string port);
        IActionRequestBuilder CreateActionRequestBuilder(string sessionId, string port);
    }
}
