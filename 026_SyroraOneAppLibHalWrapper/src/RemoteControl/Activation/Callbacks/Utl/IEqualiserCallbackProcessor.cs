/*
 * Handles equaliser events for two service versions. It exposes no observables of its own: the
 * caller owns the subjects and passes them into each call.
 */
using Syrora.MpHal.MfDServiceManager;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public interface IEqualiserCallbackProcessor
{
    /// <summary>
    /// The V1V0 handler gets only a streaming-gains subject, while V1V1 also gets a
    /// microphone-gains subject.
    /// </summary>
    void HandleV1V0Event(
        string port,
        MfdServiceEvent notification,
        Subject<HalStreamingBandGainsState> streamingSubject,
        EqualiserServiceV1V0 service);

    void HandleV1V1Event(
        string port,
        MfdServiceEvent notification,
        Subject<HalStreamingBandGainsState> streamingSubject,
        Subject<HalMicrophoneBandGainsState> micSubject,
        EqualiserServiceV1V1 service);
}
