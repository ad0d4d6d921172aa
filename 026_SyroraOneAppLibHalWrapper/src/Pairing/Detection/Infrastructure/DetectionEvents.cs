/*
 * Turns detection events from the connection manager into a list of instrument groups, pairing
 * each newly detected instrument with an already detected companion when one exists.
 * InstrumentDetected converts the instrument and, when it applies, completes it from cached group
 * data. It then either replaces the companion's group or appends a new one, and publishes the
 * whole list. Callers load the cache first, hook the events, and unhook them afterwards. The same
 * list instance is both returned by the property and sent to observers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Conversion;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.MpHal.HIConnectionManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure;

internal sealed class DetectionEvents : IDetectionEvents
{
    private readonly IHalInstrumentConverter _halInstrumentConverter;
    private readonly IAppLogger<DetectionEvents> _logger;
    private readonly ICacheStorage _cacheStorage;
    private readonly ICacheStorageUtilities _cacheStorageUtilities;
    
    /// <summary>
    /// InstrumentDetected changes this list in place, either by appending a group or by replacing a
    /// companion's group at its index.
    /// </summary>
    private readonly IList<InstrumentsGroup> _detectedHearingInstruments;
    /// <summary>
    /// Publishes the list after each detection. It defaults to a plain Subject, which gives late
    /// subscribers nothing from earlier emissions.
    /// </summary>
    private readonly ISubject<IEnumerable<InstrumentsGroup>> _detectedHearingInstrumentsSubject;
    
    /// <summary>
    /// Null until RetrieveDataFromCacheAsync has run, or when the cache returns no group. While it
    /// is null, detected instruments are not completed from cache.
    /// </summary>
    private InstrumentsGroup? _instrumentsGroupCache;
    private readonly IHIConnectionManager _hiConnectionManager;

    public DetectionEvents(
        IHIConnectionManager hiConnectionManager,
        IHalInstrumentConverter halInstrumentConverter,
        IAppLogger<DetectionEvents> logger,
        ICacheStorage cacheStorage,
        ICacheStorageUtilities cacheStorageUtilities,
        ISubject<IEnumerable<InstrumentsGroup>>? detectedHearingInstrumentsSubject = null)
    {
        _hiConnectionManager = hiConnectionManager;
        _halInstrumentConverter = halInstrumentConverter;
        _logger = logger;
        _cacheStorage = cacheStorage;
        _cacheStorageUtilities = cacheStorageUtilities;
        _detectedHearingInstrumentsSubject = detectedHearingInstrumentsSubject ?? new Subject<IEnumerable<InstrumentsGroup>>();
        
        _detectedHearingInstruments = [];
    }
    
    /// <summary>
    /// Each call adds the handlers again, so two calls without an unsubscribe make every detection
    /// be processed twice.
    /// </summary>
    public void SubscribeToEvents()
    {
        _hiConnectionManager.InstrumentDetected += InstrumentDetected;
        _hiConnectionManager.DetectError += DetectError;
        _hiConnectionManager.DetectStateChanged += DetectStateChanged;
    }

    public void UnsubscribeFromEvents()
    {
        _hiConnectionManager.InstrumentDetected -= InstrumentDetected;
        _hiConnectionManager.DetectError -= DetectError;
        _hiConnectionManager.DetectStateChanged -= DetectStateChanged;
    }

    public IList<InstrumentsGroup> DetectedHearingInstruments => _detectedHearingInstruments;
    public IObservable<IEnumerable<InstrumentsGroup>> DetectedHearingInstrumentsObservable => _detectedHearingInstrumentsSubject;

    public async Task RetrieveDataFromCacheAsync()
    {
        _instrumentsGroupCache = await _cacheStorage.RetrieveInstrumentGroupCacheAsync();
    }

    private void InstrumentDetected(object? sender, InstrumentDetectedEventArgs e)
    {
        var detectedHi = _halInstrumentConverter.Convert(e.Instrument);

        // Cache data is merged only for instruments in update state. The result is cast back to
        // DetectedHearingInstrument, so the utility must return that type.
        if (detectedHi.IsInUpdateState() && _instrumentsGroupCache is not null)
        {
            detectedHi = (DetectedHearingInstrument)_cacheStorageUtilities.FillDataFromCache(detectedHi, _instrumentsGroupCache);
        }
        
        var companion = FindCompanion(detectedHi);
        var newInstrumentGroup = AssignHearingInstrumentToSide(detectedHi, companion);
        
        // Replacing at the companion's index keeps the list order stable, and a pair occupies one
        // entry rather than two.
        if (companion is not null)
        {
            _detectedHearingInstruments[_detectedHearingInstruments.IndexOf(companion)] = newInstrumentGroup;
        }
        else
        {
            _detectedHearingInstruments.Add(newInstrumentGroup);
        }
        
        NotifyInstrumentDetected();
    }

    private void DetectError(object? sender, InstrumentDetectErrorEventArgs e)
    {
        _logger.Warning("sessionId: {SessionId}; errorId: {ErrorId}; infoMessage: {InfoMessage}", e.SessionId, e.ErrorId, e.InfoMessage);
    }

    private void DetectStateChanged(object? sender, DetectStateChangedEventArgs e)
    {
        _logger.Debug("sessionId: {SessionId}; new detect state: {DetectState}", e.SessionId, e.DetectState);
    }

    /// <summary>
    /// An instrument that reports no companion is never paired, so it starts its own group.
    /// Otherwise the first group whose left or right member is its companion is chosen.
    /// </summary>
    private InstrumentsGroup? FindCompanion(IHearingInstrument instrument) =>
        !instrument.HasCompanion() ? null : _detectedHearingInstruments.FirstOrDefault(x => (x.Left != null && x.Left.IsCompanion(instrument) || 
                                                                                             (x.Right != null && x.Right.IsCompanion(instrument))));

    /// <summary>
    /// Builds a new group from the detected instrument and the companion group, if any, according
    /// to the instrument's side. With a group (L, R): a left detection where left is empty gives
    /// (new, R). With left L and no right, L moves right, giving (new, L). With both sides set it
    /// gives (new, R), dropping L. Right mirrors this. An unknown side fills left when free, else
    /// right when free; if both are taken, the group comes back without the new instrument. With no
    /// companion group, a left, right or unknown detection gives (new, null), (null, new) or
    /// (new-as-left, null).
    /// </summary>
    private InstrumentsGroup AssignHearingInstrumentToSide(IHearingInstrument detectedHi, InstrumentsGroup? instrumentGroup)
    {
        var leftInstrument = instrumentGroup?.Left;
        var rightInstrument = instrumentGroup?.Right;
        
        switch (detectedHi.Side)
        {
            case Side.Left:
                if (leftInstrument is null)
                {
                    leftInstrument = detectedHi;
                    return new InstrumentsGroup(leftInstrument, rightInstrument);
                }
                
                rightInstrument ??= leftInstrument;
                leftInstrument = detectedHi;
                return new InstrumentsGroup(leftInstrument, rightInstrument);
            
            case Side.Right:
                if (rightInstrument is null)
                {
                    rightInstrument = detectedHi;
                    return new InstrumentsGroup(leftInstrument, rightInstrument);
                }
                
                leftInstrument ??= rightInstrument;
                rightInstrument = detectedHi;
                return new InstrumentsGroup(leftInstrument, rightInstrument);
            
            case Side.Unknown:
                if (leftInstrument is null)
                {
                    leftInstrument = _cacheStorageUtilities.FillSideForHearingInstrument(detectedHi, Side.Left);
                    return new InstrumentsGroup(leftInstrument, rightInstrument);
                }
                break;
        }
        
        // Reached for an unknown side whose left is taken, and for any side value the switch does
        // not list.
        rightInstrument ??= _cacheStorageUtilities.FillSideForHearingInstrument(detectedHi, Side.Right);
        
        return new InstrumentsGroup(leftInstrument, rightInstrument);
    }
    
    private void NotifyInstrumentDetected()
    {
        // Sends the live list itself, not a copy, so observers also see later changes to it.
        _detectedHearingInstrumentsSubject.OnNext(_detectedHearingInstruments);
    }
}
