/*
 * Publishes each message from the text-messages channel as a text chat event that carries the raw
 * payload string. The base is set up with the send-text-chat payload type, and observers subscribe
 * directly to a hot subject.
 */
using System;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Channels = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using PayloadTypes = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.PayloadTypes;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.TextChat;

internal class TextChatTracker : CloudCommunicationTracker<TextChatEventData>, ITextChatTracker
{
    private readonly Subject<TextChatEventData> _textChatSubject = new Subject<TextChatEventData>();

    public TextChatTracker(IAppLogger<TextChatTracker> logger, ITokenProvider tokenProvider)
        : base(tokenProvider,
            Channels.BlChannel.TextMessages,
            logger,
            PayloadTypes.SendTextChatMessage)
    {
    }

    /// <summary>
    /// No payload-type check or parsing happens here; the payload text is passed through unchanged.
    /// </summary>
    protected override void ReceiveInternal(RemoteMessage message)
    {
        _textChatSubject.OnNext(new TextChatEventData(message.Payload));
    }

    /// <summary>
    /// Late subscribers miss earlier chat messages, because the subject replays nothing.
    /// </summary>
    public override IDisposable Subscribe(IObserver<TextChatEventData> observer)
    {
        return _textChatSubject.Subscribe(observer);
    }
}
