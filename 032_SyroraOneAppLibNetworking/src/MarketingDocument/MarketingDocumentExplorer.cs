/*
 * Builds a chain of result handlers around the storage facade's document-open call and runs it
 * once, so the open happens first and then the no-internet, service-unavailable and optional
 * success handlers each check the same result.
 */
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

namespace Syrora.OneApp.Lib.Networking.MarketingDocument;

public sealed class MarketingDocumentExplorer : IMarketingDocumentExplorer
{
    private readonly IMarketingDocumentStorageFacade _marketingDocumentStorageFacade;

    public MarketingDocumentExplorer(IMarketingDocumentStorageFacade marketingDocumentStorageFacade)
    {
        _marketingDocumentStorageFacade = marketingDocumentStorageFacade;
    }

    public Task Open(MarketingDocumentType marketingDocumentType, Func<Task> onNoInternet, Func<Task> onServiceNotAvailable, Func<Task>? onSuccess = null)
    {
        var doc = _marketingDocumentStorageFacade
            .OpenDocumentWithHandlers(marketingDocumentType)
            .OnNoInternet(onNoInternet)
            .OnServiceNotAvailable(onServiceNotAvailable);

        if (onSuccess != null)
        {
            doc = doc.OnSuccess(onSuccess);
        }

        // Invoking the composed delegate starts the open; the returned task completes only after
        // any matching handler has finished.
        return doc();
    }
}
