/*
 * Contract for logging a local consent change: a free-form type string plus its ConsentStatus.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent;

public interface IConsentEventLogger
{
    void LogLocalConsentChangeEvent(string localConsentType, ConsentStatus consentStatus);
}
