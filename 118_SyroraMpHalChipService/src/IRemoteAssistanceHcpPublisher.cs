/*
 * Publishes remote-assistance HCP activity. Each Raise method takes a port and sits beside one of
 * five events with a matching name. Received packages and cloud communication errors come in
 * through methods that take a sender first, in the shape of event handlers.
 */
using Syrora.MpHal.ChipService.RemoteAssistance;

namespace Syrora.MpHal.ChipService;

public interface IRemoteAssistanceHcpPublisher
{
    Task ReceivePackageAsync(object? sender, ReceivePackageAsyncEventArgs eventArgs);

    /// <summary>
    /// Unlike RaiseCommunicationError, this method also takes the sender as its first argument, in
    /// the way an event handler does.
    /// </summary>
    void OnCloudCommunicationError(object? sender, string port, string errorId, string infoMessage,
        bool recoverable);

    void RaiseProgramChangedEvent(string port, string program);
    void RaiseConnectionStateChanged(string port, ConnectionState connectionState);
    void RaiseCommunicationError(string port, string errorId, string infoMessage, bool recoverable);
    void RaiseCommunicationStatesChanged(string port, CommunicationStates communicationState);
    /// <summary>
    /// The event id and sequence number are single bytes, so each ranges from 0 to 255.
    /// </summary>
    void RaiseEventReceived(string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output);

    event EventHandler<ProgramChangedEventArgs> ProgramChanged;
    event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
    event EventHandler<CommunicationErrorEventArgs> CommunicationError;
    event EventHandler<CommunicationStatesChangedEventArgs> CommunicationStateChanged;
    event EventHandler<EventDataReceivedEventArgs> EventReceived;
}
