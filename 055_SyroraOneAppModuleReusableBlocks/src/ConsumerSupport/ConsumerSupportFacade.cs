/*
 * Entry point for support. Start saves whether connection alert bar messages should show, then
 * navigates to the support screen under the flow's tag with the email address as parameter.
 * Support counts as available when the phone can send email.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Mail;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

public sealed class ConsumerSupportFacade(INavigationService navigationService,
                                          IMailComposer mailComposer,
                                          IConsumerSupportAlertBarRunMode alertBarRunMode) : IConsumerSupportFacade
{
    public Task Start(ConsumerSupportNavigationParameter parameters)
    {
        alertBarRunMode.SetShouldShowConnectionMessagesAlertBar(parameters.ShouldShowConnectionMessagesAlertBar);
        return navigationService.NavigateToAsync<ConsumerSupportViewModel, string>(ConsumerSupportFlow.Tag, parameters.Email);
    }

    public Task<bool> IsConsumerSupportAvailable() => Task.FromResult(mailComposer.CanSendEmail());
}
