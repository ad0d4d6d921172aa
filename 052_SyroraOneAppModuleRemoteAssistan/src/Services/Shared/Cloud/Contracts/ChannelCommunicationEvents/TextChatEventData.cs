/*
 * A chat event holding one message string; the constructor sets it once and stores it unchanged,
 * even when it is null or empty.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;

public class TextChatEventData : CloudCommunicationEventData
{
    public TextChatEventData(string message)
    {
        Message = message;
    }

    public string Message { get; }
}
