/*
 * Defines the events that report what happened on a cloud connection for one remote session: a
 * failed message delivery, a connection error, a successful connect, a status change and a failed
 * negotiation. Each event carries the RemoteSessionId it belongs to, which is set once through the
 * base constructor. Each sealed subtype here adds only the fields its case needs. Each subtype
 * compares itself with any CloudConnectionEventData through IEquatable. Two events count as equal
 * only when they have the same concrete type, the same session id and the same extra fields.
 */
using System;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;

public abstract class CloudConnectionEventData
{
    protected CloudConnectionEventData(RemoteSessionId remoteSessionId)
    {
        RemoteSessionId = remoteSessionId;
    }

    public RemoteSessionId RemoteSessionId { get; }
}

public sealed class MessageDeliveryFailed : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public MessageDeliveryFailed(RemoteSessionId remoteAssistanceId, SendMessageResponseErrorType errorType) : base(remoteAssistanceId)
    {
        ErrorType = errorType;
    }

    public SendMessageResponseErrorType ErrorType { get; }

    public bool Equals(CloudConnectionEventData? other)
    {
        // An argument of another subtype, or null, fails the type pattern and yields false.
        return other is MessageDeliveryFailed sendMessageFailure && sendMessageFailure.ErrorType == ErrorType &&
               sendMessageFailure.RemoteSessionId == RemoteSessionId;
    }
}

public sealed class ConnectionError : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public ConnectionError(RemoteSessionId remoteSessionId, RemoteAssistanceConnectError error,
                           string? additionalDataError = null)
        : base(remoteSessionId)
    {
        Error = error;
        // A null detail is stored as an empty string, so Equals treats an error built with null
        // and one built with "" as the same event.
        AdditionalDataError = additionalDataError ?? string.Empty;
    }

    public RemoteAssistanceConnectError Error { get; }

    public string AdditionalDataError { get; }

    public bool Equals(CloudConnectionEventData? other)
    {
        return other is ConnectionError connectionError && connectionError.RemoteSessionId == RemoteSessionId &&
               connectionError.Error == Error && connectionError.AdditionalDataError == AdditionalDataError;
    }
}

public sealed class ConnectionSuccessful : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public ConnectionSuccessful(RemoteSessionId remoteSessionId)
        : base(remoteSessionId)
    {
    }

    public bool Equals(CloudConnectionEventData? other)
    {
        // Uses the static object.Equals, which treats two null ids as equal and otherwise calls
        // the id's own Equals, whereas the other subtypes compare ids with ==.
        return other is ConnectionSuccessful connectionSuccessful &&
               Equals(connectionSuccessful.RemoteSessionId, RemoteSessionId);
    }
}

public sealed class ConnectionChanged : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public ConnectionChanged(RemoteSessionId remoteSessionId, RemoteAssistanceConnectionStatus connectionStatus)
        : base(remoteSessionId)
    {
        ConnectionStatus = connectionStatus;
    }

    public RemoteAssistanceConnectionStatus ConnectionStatus { get; }

    public bool Equals(CloudConnectionEventData? other)
    {
        return other is ConnectionChanged connectionChanged &&
               connectionChanged.ConnectionStatus == ConnectionStatus && connectionChanged.RemoteSessionId == RemoteSessionId;
    }
}

public sealed class NegotiationFailed : CloudConnectionEventData, IEquatable<CloudConnectionEventData>
{
    public NegotiationFailed(RemoteSessionId remoteSessionId)
        : base(remoteSessionId)
    {
    }

    public bool Equals(CloudConnectionEventData? other)
    {
        return other is NegotiationFailed negotiationFailed &&
               negotiationFailed.RemoteSessionId == RemoteSessionId;
    }
}
