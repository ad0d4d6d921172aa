/*
 * Declares a WCF service contract whose operations each take a fitting session id. They return
 * memory sessions, variability strings, sound equalizer data or conversation tracking consent, set
 * that consent, or pass on a conversation activity notification.
 */
using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

[ServiceContract]
public interface IMemoryDataManager
{
    [OperationContract]
    [SkipQueue]
    Sideable<MemorySession[]> GetMemoryData( string fittingSessionId, bool filterOnTime = false );

    [OperationContract]
    [SkipQueue]
    string[] GetVariability( string fittingSessionId );

    [OperationContract]
    [SkipQueue]
    bool? GetConversationTrackingConsent( string fittingSessionId );

    /// <summary>
    /// One-way, so the caller gets no reply or fault back; unlike the other operations, it carries
    /// no SkipQueue attribute.
    /// </summary>
    [OperationContract( IsOneWay = true )]
    void SetConversationTrackingConsent( string fittingSessionId, bool consentGiven );

    [OperationContract( IsOneWay = true )]
    [SkipQueue]
    void HandleConversationActivityNotificationCenter( string fittingSessionId );

    [OperationContract]
    [SkipQueue]
    Sideable<SoundEqualizerData[]> GetSoundEqualizerData( string fittingSessionId );
}
