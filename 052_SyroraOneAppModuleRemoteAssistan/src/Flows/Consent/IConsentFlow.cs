/*
 * Steps of the consent flow: start, privacy notice, proceed and back.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Flows.Consent;

public interface IConsentFlow
{
    Task StartAsync(CompletionHandler? completionHandler);

    Task ShowPrivacyNoticeAsync();

    Task ProceedAsync();

    Task GoBackAsync();
}
