using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Registers publishers and callbacks; each Add call must be balanced by the matching Remove.
/// </summary>
internal interface IMediumSessionPublisherSubscriber
{
    /// <summary>
    ///     Allows higher level code to register for changes and for errors encountered during the instrument
    ///     discovery.
    /// </summary>
    /// <remarks>
    ///     Callbacks can also be used for receiving small remote assistance packages
    /// </remarks>
    /// <param name="callbacks"></param>
    void Subscribe(IChipCallbacks callbacks);

    void Unsubscribe(IChipCallbacks callbacks);

    /// <summary>
    /// Publishers are added and removed per event args type.
    /// </summary>
    void AddPublisher<TStatusEventArgs>(INotifyStateChanged<TStatusEventArgs> publisher)
        where TStatusEventArgs : EventArgs;

    void RemovePublisher<TStatusEventArgs>(INotifyStateChanged<TStatusEventArgs> publisher)
        where TStatusEventArgs : EventArgs;

    void AddPublisher(IRemoteAssistanceHcpPublisher publisher);
    void RemovePublisher(IRemoteAssistanceHcpPublisher publisher);

    void AddGattMediumPublisher(IGattMedium publisher);
    void RemoveGattMediumPublisher(IGattMedium publisher);

    /// <summary>
    /// The controller's event data is forwarded to subscribers.
    /// </summary>
    void AddEventPublisher(IAuroraChipController publisher);
    void RemoveEventPublisher(IAuroraChipController publisher);

    /// <summary>
    /// Remote medium events are forwarded in the same way.
    /// </summary>
    void AddRemoteMediumPublisher(IRemoteMedium publisher);
    void RemoveRemoteMediumPublisher(IRemoteMedium publisher);
}
