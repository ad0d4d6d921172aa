/*
 * Holds a readable, settable flag for whether connection-message alert bars should show.
 */
namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

public interface IConsumerSupportAlertBarRunMode
{
    bool ShouldShowConnectionMessagesAlertBar { get; }

    void SetShouldShowConnectionMessagesAlertBar(bool shouldShowConnectionMessagesAlertBar);
}
