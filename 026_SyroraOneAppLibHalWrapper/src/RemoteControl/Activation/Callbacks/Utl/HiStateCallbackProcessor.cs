/*
 * Turns HI state notifications for a port into streaming-state, streaming-quality and
 * streaming-device events, each published on its own subject and exposed read-only. The base
 * HandleEvent dispatches on the service's runtime type to a version-specific overload. That
 * overload matches the notification name and calls a shared handler with its version's value path.
 * The overloads return Unit so they can serve as arms of the switch expression. V2V0 and V2V2
 * handle all three events in one chain, while V1V1 checks quality itself and then reuses the V1V0
 * overload for state and device.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Quality;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Utl;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

internal sealed class HiStateCallbackProcessor : IHiStateCallbackProcessor
{
    /// <summary>
    /// Subjects hold no last value, so subscribers see only events raised after they subscribe.
    /// </summary>
    private readonly Subject<HalStreamingState> _streamingStateSubject = new Subject<HalStreamingState>();
    private readonly Subject<HalStreamingQuality> _streamingQualitySubject = new Subject<HalStreamingQuality>();
    private readonly Subject<HalStreamingDevice> _streamingDeviceChangedSubject = new Subject<HalStreamingDevice>();

    public HiStateCallbackProcessor()
    {
        StreamingStateObservable = _streamingStateSubject.AsObservable();
        StreamingQualityObservable = _streamingQualitySubject.AsObservable();
        StreamingDeviceObservable = _streamingDeviceChangedSubject.AsObservable();
    }

    public IObservable<HalStreamingState> StreamingStateObservable { get; }

    public IObservable<HalStreamingQuality> StreamingQualityObservable { get; }

    public IObservable<HalStreamingDevice> StreamingDeviceObservable { get; }

    public Unit HandleEvent(string port, MfdServiceEvent notification, HiStateService service)
    {
        // Switch arms are tested top to bottom and the first matching type wins, so a service
        // object matching several listed types goes to the earliest arm; any other type throws.
        return service switch
        {
            HiStateServiceV2V2 serviceV2V2 => HandleEvent(port, notification, serviceV2V2),
            HiStateServiceV2V0 serviceV2V0 => HandleEvent(port, notification, serviceV2V0),
            HiStateServiceV1V1 serviceV1V1 => HandleEvent(port, notification, serviceV1V1),
            HiStateServiceV1V0 serviceV1V0 => HandleEvent(port, notification, serviceV1V0),
            _ => throw new InvalidOperationException($"Cannot dispatch event on service {service.GetType().Name}")
        };
    }

    public Unit HandleEvent(string port, MfdServiceEvent notification, HiStateServiceV1V0 service)
    {
        if (notification.Name == service.StreamingStateChanged)
        {
            HandleStreamingStateChangedEvent(port, notification, service.Audiotype);
        }
        else if (notification.Name == service.PreferredTvaChanged)
        {
            HandleStreamingDeviceChanged(port, notification, service.BleAddress);
        }

        return Unit.Default;
    }

    public Unit HandleEvent(string port, MfdServiceEvent notification, HiStateServiceV2V0 service)
    {
        // A null notification makes this overload publish nothing and return normally.
        if (notification is not null)
        {
            if (notification.Name == service.StreamingStateChanged)
            {
                HandleStreamingStateChangedEvent(port, notification, service.Audiotype);
            }
            else if (notification.Name == service.PreferredTvaChanged)
            {
                HandleStreamingDeviceChanged(port, notification, service.BleAddress);
            }
            else if (notification.Name == service.StreamingQualityChanged)
            {
                HandleStreamingQualityChangedEvent(port, notification, service.StreamingQuality);
            }
        }

        return Unit.Default;
    }

    public Unit HandleEvent(string port, MfdServiceEvent notification, HiStateServiceV2V2 service)
    {
        if (notification is not null)
        {
            if (notification.Name == service.StreamingStateChanged)
            {
                HandleStreamingStateChangedEvent(port, notification, service.Audiotype);
            }
            else if (notification.Name == service.PreferredTvaChanged)
            {
                HandleStreamingDeviceChanged(port, notification, service.BleAddress);
            }
            else if (notification.Name == service.StreamingQualityChanged)
            {
                HandleStreamingQualityChangedEvent(port, notification, service.StreamingQuality);
            }
        }

        return Unit.Default;
    }

    public Unit HandleEvent(string port, MfdServiceEvent notification, HiStateServiceV1V1 service)
    {
        // The quality check is separate from the V1V0 chain, so a quality notification is handled
        // here and then also compared against the state and device names in the V1V0 overload.
        if (notification.Name == service.StreamingQualityChanged)
        {
            HandleStreamingQualityChangedEvent(port, notification, service.StreamingQuality);
        }

        // The cast selects the V1V0 overload at compile time; without it this call would resolve
        // back to this same overload and recurse.
        return HandleEvent(port, notification, (HiStateServiceV1V0)service);
    }

    private void HandleStreamingStateChangedEvent(string port, MfdServiceEvent notification, string audioTypePath)
    {
        // A missing audio-type path publishes nothing, but a value that fails to parse is still
        // published as StreamingState.Other, unlike quality changes, which drop unparseable
        // values.
        if (notification.TryGetPathValue(audioTypePath, out string? audioType))
        {
            // Parse value to be ensure cross-platform compatibility
            _streamingStateSubject.OnNext(
                Enum.TryParse(audioType, out UtlStreamingState parsedState)
                    ? new HalStreamingState(port, parsedState.MapToStreamingState())
                    : new HalStreamingState(port, StreamingState.Other)
            );
        }
    }

    private void HandleStreamingQualityChangedEvent(string port, MfdServiceEvent notification, string streamingQualityPath)
    {
        // The event is published only when the path is present and its text parses as a
        // UtlStreamingQuality; MapToStreamingQuality then converts the parsed value.
        if (notification.TryGetPathValue(streamingQualityPath, out string? streamingQuality) && Enum.TryParse(streamingQuality, out UtlStreamingQuality parsedQuality))
        {
            _streamingQualitySubject.OnNext(new HalStreamingQuality(port, parsedQuality.MapToStreamingQuality()));
        }
    }

    private void HandleStreamingDeviceChanged(string port, MfdServiceEvent notification, string bleAddress)
    {
        if (notification.TryGetPathValue(bleAddress, out byte[]? currentDeviceAddress))
        {
            // Only the device address is read from this notification; the third argument is always
            // null here.
            _streamingDeviceChangedSubject.OnNext(new HalStreamingDevice(port, currentDeviceAddress, null));
        }
    }
}
