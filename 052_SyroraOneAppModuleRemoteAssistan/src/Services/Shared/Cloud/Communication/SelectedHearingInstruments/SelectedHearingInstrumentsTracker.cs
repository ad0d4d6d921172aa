/*
 * Turns messages from the detected-instruments channel into typed selected-instrument events. The
 * base is given the two payload types handled here; ReceiveInternal routes each message by payload
 * type to a deserializer, and the result is wrapped as either an info event for a selected pair or
 * a statuses event for connection statuses. Both kinds go out on one subject in arrival order, and
 * other payload types are dropped.
 */
using System;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.SelectedHearingInstruments;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Channels = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.Channels;
using PayloadTypes = Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration.PayloadTypes;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.SelectedHearingInstruments;

internal class SelectedHearingInstrumentsTracker : CloudCommunicationTracker<SelectedHearingInstrumentsEventData>
{
    /// <summary>
    /// Each serializer is created once in the constructor and reused for every message of its
    /// payload type.
    /// </summary>
    private readonly DataContractSerializer _selectedPairSerializer;
    private readonly DataContractSerializer _selectedInstrumentsConnectionStatusesSerializer;

    /// <summary>
    /// A plain Subject replays nothing, so observers receive only events sent after they subscribe.
    /// </summary>
    private readonly Subject<SelectedHearingInstrumentsEventData> _selectedHearingInstrumentsSubject =
        new Subject<SelectedHearingInstrumentsEventData>();

    public SelectedHearingInstrumentsTracker(IAppLogger<SelectedHearingInstrumentsTracker> logger,
        ITokenProvider tokenProvider) : base(tokenProvider,
        Channels.BlChannel.DetectedInstruments, logger, PayloadTypes.SelectedHearingInstrumentsPair,
        PayloadTypes.SelectedInstrumentsConnectionStatuses)
    {
        _selectedPairSerializer = MessageSerializationUtils.CreateSerializer<SelectedPair>();
        _selectedInstrumentsConnectionStatusesSerializer = MessageSerializationUtils.CreateSerializer<SelectedInstrumentsConnectionStatus>();
    }

    /// <summary>
    /// Exactly one handler runs for each of the two registered types; any other payload type
    /// returns without publishing.
    /// </summary>
    protected override void ReceiveInternal(RemoteMessage message)
    {
        if (message.PayloadType == PayloadTypes.SelectedHearingInstrumentsPair)
        {
            OnSelectedPairReceived(message);
            return;
        }
        
        if (message.PayloadType == PayloadTypes.SelectedInstrumentsConnectionStatuses)
        {
            OnSelectedHearingInstrumentsConnectionStatusReceived(message.Payload);
            return;
        }
    }

    /// <summary>
    /// The whole deserialized status object goes into a single event rather than one event per
    /// instrument.
    /// </summary>
    private void OnSelectedHearingInstrumentsConnectionStatusReceived(string messagePayload)
    {
        var selectedHearingInstrumentsConnectionStatus = MessageSerializationUtils.Deserialize<SelectedInstrumentsConnectionStatus>(_selectedInstrumentsConnectionStatusesSerializer, messagePayload);
        _selectedHearingInstrumentsSubject.OnNext(new SelectedHearingInstrumentsStatusesEventData(selectedHearingInstrumentsConnectionStatus));
    }

    /// <summary>
    /// Receives the full message, but only its payload is read.
    /// </summary>
    private void OnSelectedPairReceived(RemoteMessage message)
    {
        var selectedPair = MessageSerializationUtils.Deserialize<SelectedPair>(_selectedPairSerializer, message.Payload);
        _selectedHearingInstrumentsSubject.OnNext(new SelectedHearingInstrumentsInfoEventData(selectedPair));
    }

    /// <summary>
    /// Observers attach straight to the shared subject, so one subscription receives both event
    /// kinds.
    /// </summary>
    public override IDisposable Subscribe(IObserver<SelectedHearingInstrumentsEventData> observer)
    {
        return _selectedHearingInstrumentsSubject.Subscribe(observer);
    }
}
