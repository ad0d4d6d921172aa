/*
 * Opens an instruction-for-use or privacy-notice document and reports the outcome through
 * callbacks for no internet, service unavailable and an optional success.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

public interface IMarketingDocumentExplorer
{
    Task Open(MarketingDocumentType marketingDocumentType, Func<Task> onNoInternet,
        Func<Task> onServiceNotAvailable, Func<Task> onSuccess = null);
}

/// <summary>
/// The two members match the two maps in ExternalLinksDto.
/// </summary>
public enum MarketingDocumentType
{
    InstructionForUse,
    PrivacyNotice
}
