/*
 * Declares paired push and pop slots for audio, video and pending-refresh flags; the nullable pop
 * results allow reporting an empty slot.
 */
using System.Reactive;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public interface IVonageOnHoldState
{
    bool? PopAudioPublished();
    void PushAudioPublished(bool audioState);
    bool? PopVideoPublished();
    void PushVideoPublished(bool videoState);
    Unit? PopRefreshPending();
    void PushRefreshPending(Unit refreshPending);
}
