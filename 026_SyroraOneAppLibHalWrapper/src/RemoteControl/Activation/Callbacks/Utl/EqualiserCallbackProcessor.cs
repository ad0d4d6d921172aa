/*
 * Converts equaliser band-gain notifications into streaming or microphone band-gain states pushed
 * onto subjects the caller supplies, so this class holds no state of its own. V1V0 only reports
 * streaming gains; V1V1 checks both names independently, and both paths share the same level-array
 * conversion.
 */
using System;
using System.Reactive.Subjects;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public sealed class EqualiserCallbackProcessor : IEqualiserCallbackProcessor
{
    public void HandleV1V0Event(string port, MfdServiceEvent notification, Subject<HalStreamingBandGainsState> streamingSubject, EqualiserServiceV1V0 service)
    {
        if (notification.Name == service.StreamingBandGainsChanged)
        {
            HandleBandGainsChanged(notification, service.Level, gains => { streamingSubject.OnNext(new HalStreamingBandGainsState(port, gains)); });
        }
    }

    public void HandleV1V1Event(
        string port,
        MfdServiceEvent notification,
        Subject<HalStreamingBandGainsState> streamingSubject,
        Subject<HalMicrophoneBandGainsState> micSubject,
        EqualiserServiceV1V1 service)
    {
        if (notification.Name == service.StreamingBandGainsChanged)
        {
            HandleBandGainsChanged(notification, service.Level, gains => { streamingSubject.OnNext(new HalStreamingBandGainsState(port, gains)); });
        }

        if (notification.Name == service.MicrophoneBandGainsChanged)
        {
            HandleBandGainsChanged(notification, service.Level, gains => { micSubject.OnNext(new HalMicrophoneBandGainsState(port, gains)); });
        }
    }

    private void HandleBandGainsChanged(MfdServiceEvent notification, string level, Action<int[]> onProcessed)
    {
        if (notification.TryGetPathValue(level, out int[]? levels))
        {
            // The result always has eight bands: with 5 input levels, bands 5 to 7 stay 0, and
            // with 10 input levels the last two are dropped.
            var gains = new int[8];
            int count = Math.Min(levels.Length, gains.Length);
            for (int i = 0; i < count; i++)
            {
                // In an unchecked context the sbyte cast keeps only the low 8 bits, so 200 becomes
                // -56 and 300 becomes 44 before ToByte runs.
                gains[i] = ((sbyte)levels[i]).ToByte();
            }

            onProcessed(gains);
        }
    }
}
