/*
 * Exposes the audio and video state of the EU and HCP sides as observable streams. There are
 * boolean streams for streams present and disabled, plus a stream carrying the HCP stream id.
 */
using System;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;

public interface IRemoteAssistanceAudioVideoTrackers
{
    IObservable<bool> EuHasVideoStream { get; }
    IObservable<bool> EuHasVideoDisabled { get; }
    IObservable<bool> EuHasAudioStream { get; }
    IObservable<bool> EuHasAudioDisabled { get; }
    IObservable<bool> HcpHasVideoStream { get; }
    IObservable<bool> HcpHasVideoStreamDisabled { get; }
    IObservable<string> HcpStreamId { get; }
}
