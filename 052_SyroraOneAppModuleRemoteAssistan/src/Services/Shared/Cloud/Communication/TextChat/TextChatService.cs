/*
 * Text chat on the TextMessages channel. Outgoing text is sent through the base channel and added
 * to ChatHistory as Outgoing, while events from the chat tracker are added as Incoming. Draft
 * holds the text being written until SendDraftMessage sends and clears it.
 */
using DynamicData.Binding;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.TextChat;

internal class TextChatService : CloudCommunicationServiceBase, ITextChatMessenger
{
    private readonly IAppLogger<TextChatService> _logger;

    public TextChatService(FS.IRemoteAssistanceCloudTransport cloudTransport, ITextChatTracker textChatTracker, IAppLogger<TextChatService> logger)
        : base(cloudTransport, textChatTracker, logger, BlChannel.TextMessages)
    {
        this.ChatHistory = new ObservableCollectionExtended<ChatMessage>();
        this._logger = logger;

        // From here on, each TextChatEventData from the tracker becomes an Incoming entry in
        // ChatHistory.
        textChatTracker.Subscribe(OnNext);
    }

    void OnNext(TextChatEventData textChatEvent)
    {
        this.ChatHistory.Add(new ChatMessage(textChatEvent.Message, ChatMessageType.Incoming));
    }
    
    public string Draft { get; set; } = string.Empty;

    public async Task SendDraftMessage()
    {
        await this.SendMessage(this.Draft);
        // Cleared after SendMessage returns. This also happens when the send was cancelled,
        // because SendMessage catches OperationCanceledException. Any other exception leaves the
        // draft in place.
        this.Draft = string.Empty;
    }

    /// <inheritdoc />
    public async Task SendMessage(string message)
    {
        this._logger.Information("Sending text message.");
        
        try
        {
            await SendBlMessage(new FS.RemoteMessage(PayloadTypes.SendTextChatMessage, message), CancellationToken.None);
            // Added to history only after the send completes, so a message rejected because the
            // channel is not open never shows as outgoing.
            this.ChatHistory.Add(new ChatMessage(message, ChatMessageType.Outgoing));
        }
        catch (OperationCanceledException cancellationException)
        {
            this._logger.Error(cancellationException, "Message not sent: user killed connection");            
        }
    }

    public IObservableCollection<ChatMessage> ChatHistory { get; }

    public void ClearChat()
    {
        this.Draft = string.Empty;
        this.ChatHistory.Clear();
    }
}
