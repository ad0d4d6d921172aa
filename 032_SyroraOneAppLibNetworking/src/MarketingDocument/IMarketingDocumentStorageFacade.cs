/*
 * Contract for opening a marketing document of a given type; the outcome is returned as an
 * OperationResult.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

namespace Syrora.OneApp.Lib.Networking.MarketingDocument;

public interface IMarketingDocumentStorageFacade
{

    Task<OperationResult> OpenDocumentAsync(MarketingDocumentType documentType);

}
