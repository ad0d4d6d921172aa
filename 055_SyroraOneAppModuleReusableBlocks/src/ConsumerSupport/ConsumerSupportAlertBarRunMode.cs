/*
 * Holds a single flag for showing the connection-messages alert bar, written only through the
 * setter method and read through the property.
 */
namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

internal sealed class ConsumerSupportAlertBarRunMode : IConsumerSupportAlertBarRunMode
{
    public bool ShouldShowConnectionMessagesAlertBar { get; private set; }

    public void SetShouldShowConnectionMessagesAlertBar(bool shouldShowConnectionMessagesAlertBar)
    {
        ShouldShowConnectionMessagesAlertBar = shouldShowConnectionMessagesAlertBar;
    }
}
