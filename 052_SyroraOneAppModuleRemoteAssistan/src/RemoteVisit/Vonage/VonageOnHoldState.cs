/*
 * Remembers audio, video and refresh-pending state across a hold, one slot each. A Push only fills
 * an empty slot, so the first value wins until a Pop returns it and clears the slot:
 * PushAudioPublished(true), then PushAudioPublished(false), then PopAudioPublished gives true and
 * a second Pop gives null.
 */
using System.Reactive;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public class VonageOnHoldState : IVonageOnHoldState
{
    public bool? PopAudioPublished()
    {
        var result = _wasAudioPublished;
        _wasAudioPublished = null;
        return result;
    }

    public void PushAudioPublished(bool audioState) => _wasAudioPublished ??= audioState;

    public bool? PopVideoPublished()
    {
        var result = _wasVideoPublished;
        _wasVideoPublished = null;
        return result;
    }

    public void PushVideoPublished(bool videoState) => _wasVideoPublished ??= videoState;
    

    public Unit? PopRefreshPending()
    {
        var result = _wasRefreshPending;
        _wasRefreshPending = null;
        return result;
    }

    public void PushRefreshPending(Unit refreshPending) => _wasRefreshPending ??= refreshPending;

    private bool? _wasAudioPublished { get; set; }
    private bool? _wasVideoPublished { get; set; }
    private Unit? _wasRefreshPending { get; set; }
}
