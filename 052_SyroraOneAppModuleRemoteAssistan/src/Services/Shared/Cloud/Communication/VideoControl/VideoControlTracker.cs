/*
 * Turns video control messages into restart-session events. The base class accepts only the
 * VideoControlRestartSession payload type, and each accepted message publishes one new
 * VideoControlRestartSessionEventData to every current subscriber.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VideoControl;

internal class VideoControlTracker : CloudCommunicationTracker<VideoControlRestartSessionEventData>
{
    /// <summary>
    /// A plain Subject keeps no history, so an observer that subscribes after a message arrived
    /// does not see that message.
    /// </summary>
    private readonly Subject<VideoControlRestartSessionEventData> _videoControlEventDataSubject = new Subject<VideoControlRestartSessionEventData>();

    public VideoControlTracker(IAppLogger<VideoControlTracker> logger, ITokenProvider tokenProvider)
        : base(tokenProvider, BlChannel.VideoControl, logger, PayloadTypes.VideoControlRestartSession)
    {
    }

    /// <inheritdoc />
    protected override void ReceiveInternal(FS.RemoteMessage message)
    {
        // Repeats the base class payload check. Any other payload type would produce no event
        // here.
        if (message.PayloadType == PayloadTypes.VideoControlRestartSession)
        {
            this._videoControlEventDataSubject.OnNext(new VideoControlRestartSessionEventData());
        }
    }

    public override IDisposable Subscribe(IObserver<VideoControlRestartSessionEventData> observer)
    {
        return this._videoControlEventDataSubject.Subscribe(observer);
    }
}
