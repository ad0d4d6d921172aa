/*
 * Turns raw Auracast service notifications for a port into typed error, scanning-stopped and
 * source-available events. The public HandleEvent accepts only the V1V0 service shape and throws
 * for any other. The private overload matches the notification name against the service's event
 * names and passes the matching value path to one handler. Each handler reads one value and pushes
 * a record onto its subject only when the read (and, for enums, the parse) succeeds, so malformed
 * events are dropped silently.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public sealed class AuracastEventProcessor : IAuracastEventProcessor
{
    /// <summary>
    /// Subjects keep no replay, so a subscriber only sees events pushed after it subscribes; each
    /// one is exposed through AsObservable so outside code can observe but not push.
    /// </summary>
    private readonly Subject<HalAuracastError> _auracastErrorSubject = new Subject<HalAuracastError>();
    private readonly Subject<HalAuracastScanningStopped> _auracastScanningStoppedSubject = new Subject<HalAuracastScanningStopped>();
    private readonly Subject<HalAuracastSourceAvailable> _auracastSourceAvailableSubject = new Subject<HalAuracastSourceAvailable>();

    public AuracastEventProcessor()
    {
        AuracastErrorObservable = _auracastErrorSubject.AsObservable();
        AuracastScanningStoppedObservable = _auracastScanningStoppedSubject.AsObservable();
        AuracastSourceAvailableObservable = _auracastSourceAvailableSubject.AsObservable();
    }

    public IObservable<HalAuracastError> AuracastErrorObservable { get; }

    public IObservable<HalAuracastScanningStopped> AuracastScanningStoppedObservable { get; }

    public IObservable<HalAuracastSourceAvailable> AuracastSourceAvailableObservable { get; }

    public void HandleEvent(string port, MfdServiceEvent notification, AuracastService service)
    {
        if (service is AuracastServiceV1V0 serviceV1V0)
        {
            HandleEvent(port, notification, serviceV1V0);
        }
        else
        {
            // This throws even for notification names the class would ignore, because the version
            // check comes before any name matching.
            throw new InvalidOperationException($"Unknown service: {service.Name}");
        }
    }

    private void HandleEvent(string port, MfdServiceEvent notification, AuracastServiceV1V0 service)
    {
        // Names are compared in turn and the first match wins; a name matching none of the three
        // is ignored without error.
        if (notification.Name == service.ScanningStopped)
        {
            HandleScanningStoppedEvent(port, notification, service.Reason);
        }
        else if (notification.Name == service.SourceAvailable)
        {
            HandleSourceAvailableEvent(port, notification, service.SourceIdx);
        }
        else if (notification.Name == service.ErrorEvent)
        {
            HandleErrorEvent(port, notification, service.ErrorCode);
        }
    }

    private void HandleErrorEvent(string port, MfdServiceEvent notification, string serviceErrorCode)
    {
        // Enum.TryParse also accepts numeric strings, so "3" parses even if no AuracastErrorCode
        // member has that value; a missing path or an unknown non-numeric name drops the event.
        if (notification.TryGetPathValue(serviceErrorCode, out string? errorCode) && Enum.TryParse(errorCode, out AuracastErrorCode parsedErrorCode))
        {
            _auracastErrorSubject.OnNext(new HalAuracastError(port, parsedErrorCode));
        }
    }

    private void HandleSourceAvailableEvent(string port, MfdServiceEvent notification, string serviceSourceIdx)
    {
        if (notification.TryGetPathValue(serviceSourceIdx, out int sourceIdx))
        {
            _auracastSourceAvailableSubject.OnNext(new HalAuracastSourceAvailable(port, sourceIdx));
        }
    }

    private void HandleScanningStoppedEvent(string port, MfdServiceEvent notification, string scanningStoppedReason)
    {
        if (notification.TryGetPathValue(scanningStoppedReason, out string? reason) && Enum.TryParse(reason, out AuracastScanningStoppedReason parsedScanningStoppedReason))
        {
            _auracastScanningStoppedSubject.OnNext(
                new HalAuracastScanningStopped(port, parsedScanningStoppedReason)
            );
        }
    }
}
