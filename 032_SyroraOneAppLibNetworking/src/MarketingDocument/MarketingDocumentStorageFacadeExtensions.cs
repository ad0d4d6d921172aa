/*
 * Turns a document-open call into a composable delegate and lets callers attach handlers for
 * specific OperationResult values. Each On... method wraps the previous delegate: the wrapper
 * awaits the inner one, runs its handler only when the result equals its own value, and passes the
 * result outward unchanged. Nothing runs until the outermost delegate is invoked, and invoking it
 * again repeats the open and every handler check.
 */
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

namespace Syrora.OneApp.Lib.Networking.MarketingDocument;

public static class MarketingDocumentStorageFacadeExtensions
{
    public static Func<Task<OperationResult>> OpenDocumentWithHandlers(this IMarketingDocumentStorageFacade marketingDocumentStorageFacade, MarketingDocumentType type)
    {
        // The facade is not called here; each invocation of the returned delegate calls it anew.
        return () => marketingDocumentStorageFacade.OpenDocumentAsync(type);
    }

    public static Func<Task<OperationResult>> OnSuccess(this Func<Task<OperationResult>> openDocument, Func<Task> handler)
    {
        return AddOperationResultHandler(openDocument, OperationResult.Success, handler);
    }

    public static Func<Task<OperationResult>> OnNoInternet(this Func<Task<OperationResult>> openDocument, Func<Task> handler)
    {
        return AddOperationResultHandler(openDocument, OperationResult.NoInternet, handler);
    }

    public static Func<Task<OperationResult>> OnServiceNotAvailable(this Func<Task<OperationResult>> openDocument, Func<Task> handler)
    {
        return AddOperationResultHandler(openDocument, OperationResult.ServiceNotAvailable, handler);
    }

    public static Func<Task<OperationResult>> OnIOError(this Func<Task<OperationResult>> openDocument, Func<Task> handler)
    {
        return AddOperationResultHandler(openDocument, OperationResult.IOError, handler);
    }
    
    /// <summary>
    /// Example: OnNoInternet then OnSuccess over an open returning NoInternet: the inner wrapper
    /// runs the no-internet handler, the outer sees NoInternet, not Success, skips its handler, and
    /// NoInternet is returned.
    /// </summary>
    private static Func<Task<OperationResult>> AddOperationResultHandler(Func<Task<OperationResult>> openDocument, OperationResult opResult, Func<Task> handler)
    {
        return async () =>
        {
            var result = await openDocument();
            if (result == opResult)
            {
                // An exception from the handler propagates out of the composed delegate, and the
                // result is then not returned.
                await handler();
            }
            return result;
        };
    }
}
