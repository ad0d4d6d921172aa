/*
 * Maps visit status messages from the cloud to typed events and publishes them to subscribers.
 * Only the ManageVisit payload type passes the base class checks.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;
using FS = Galmeria.RemoteAssistance.CloudTransportInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VisitStatus;

internal class VisitStatusTracker : CloudCommunicationTracker<VisitStatusEventData>
{
    /// <summary>
    /// A Subject without replay, so late subscribers miss earlier status changes.
    /// </summary>
    private readonly Subject<VisitStatusEventData> _visitStatusSubject = new Subject<VisitStatusEventData>();

    public VisitStatusTracker(IAppLogger<VisitStatusTracker> logger, ITokenProvider tokenProvider)
        : base(tokenProvider, BlChannel.VisitStatus, logger, PayloadTypes.ManageVisit)
    {
    }

    /// <inheritdoc />
    protected override void ReceiveInternal(FS.RemoteMessage message)
    {
        VisitStatusEventData eventData;

        // Only the payloads NotStarted, Started and EndedByHCP produce an event, and matching is
        // exact and case-sensitive. Any other text returns without notifying observers, including
        // the EndedByEndUser value that VisitStatusService sends.
        switch (message.Payload)
        {
            case "NotStarted":
                eventData = new VisitNotStarted();
                break;
            case "Started":
                eventData = new VisitStarted();
                break;
            case "EndedByHCP":
                eventData = new VisitEndedByHcp();
                break;
            default:
                return;
        }

        this._visitStatusSubject.OnNext(eventData);
    }

    public override IDisposable Subscribe(IObserver<VisitStatusEventData> observer)
    {
        return this._visitStatusSubject.Subscribe(observer);
    }
}
