/*
 * Each public call names a fitting session and usually a side. The call resolves the session's
 * medium connection and that side's communication port, records the request in the stored state,
 * then drives the facade. Activation and deactivation return a result at once, while later
 * StatusChanged callbacks set the side's status from what the instrument reports. Every write goes
 * through UpdateState, which opens a write transaction, edits or creates the state and commits it;
 * reads use GetState. A failed activation or deactivation marks the side Deactivated and reports
 * Error to the event broker. The query methods read session data, the engine, the facade or
 * configuration and change no state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;

/// <summary>
/// In-situ audiometry of a fitting session: the instruments of its medium connection play the tones through the
/// hardware-abstraction facade, and the facade's status changes come back through <see cref="IInSituAudiometryCallbackFacade"/>
/// and are reported to the application (event broker). The state (per side status, tone playing, level mapping, current
/// tone) is kept in the session's temporary data as <see cref="InSituState"/>.
/// A tone's level (dB HL) is played as the signal level level + the side's level mapping offset at the tone's frequency
/// (0 where the mapping has none).
/// </summary>
[Export("Implementation", new[] { typeof(IInSituAudiometryManager) }, IsSingleton = true)]
internal class InSituAudiometryManagerImplementation : IInSituAudiometryManager, IInSituAudiometryCallbackFacade, ILoggable
{
    // Key under which the state object is stored binaurally in the session's temporary data.
    // GetState and UpdateState must use the same key.
    private const string InSituStateName = "InSituState";

    private readonly Lazy<ISessionStorage> sessionStorage;
    private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
    private readonly Lazy<IInSituAudiometryManagerFacade> inSituAudiometryManagerFacade;
    private readonly Lazy<IInSituAudiometryEngine> inSituAudiometryEngine;
    private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
    // Not lazy, unlike the other dependencies. Every use is null-conditional, so with no broker
    // the notifications are simply dropped.
    private readonly IFittingEngineEventBroker callback;

    // Comes from the optional constructor argument, so it is null when the container supplies no
    // logger.
    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public InSituAudiometryManagerImplementation(
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IMediumConnectionStorage> mediumConnectionStorage,
        Lazy<IInSituAudiometryManagerFacade> inSituAudiometryManagerFacade,
        Lazy<IInSituAudiometryEngine> inSituAudiometryEngine,
        Lazy<IQueryComponentConfiguration> componentConfiguration,
        IFittingEngineEventBroker callback,
        [Instance(IsOptional = true)] ILogging<InSituAudiometryManagerImplementation> logging = null)
    {
        this.sessionStorage = sessionStorage;
        this.mediumConnectionStorage = mediumConnectionStorage;
        this.inSituAudiometryManagerFacade = inSituAudiometryManagerFacade;
        this.inSituAudiometryEngine = inSituAudiometryEngine;
        this.componentConfiguration = componentConfiguration;
        this.callback = callback;
        this.Logging = logging;
    }

    public void EnterInSituMode(string fittingSessionId, StrictSide side, EnterInSituModeReason reason)
    {
        // Without a connected port, nothing is stored and no fault is reported; the call is only
        // logged.
        if (!this.TryGetPort(fittingSessionId, side, out var mediumConnectionId, out var port))
        {
            this.Log().Warn("EnterInSituMode: no connected instrument on side {0} in session {1}. Call ignored.", side, fittingSessionId);
            return;
        }

        this.Log().Info("EnterInSituMode: session {0}, side {1}, reason {2}", fittingSessionId, side, reason);
        bool activated;
        try
        {
            // The instrument reports its state through StatusChanged (Ready once activated).
            activated = this.inSituAudiometryManagerFacade.Value.TryActivateAsync(mediumConnectionId, port, this).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // An exception is handled like a false result, so both paths lead to ReportFault.
            this.Log().Error("EnterInSituMode failed: {0}", ex);
            activated = false;
        }

        // Success changes no state here. The side becomes Activated only when StatusChanged later
        // reports Ready.
        if (!activated)
        {
            this.ReportFault(fittingSessionId, side);
        }
    }

    public void ExitInSituMode(string fittingSessionId, StrictSide side, ExitInSituModeReason reason)
    {
        if (!this.TryGetPort(fittingSessionId, side, out var mediumConnectionId, out var port))
        {
            this.Log().Warn("ExitInSituMode: no connected instrument on side {0} in session {1}. Call ignored.", side, fittingSessionId);
            return;
        }

        this.Log().Info("ExitInSituMode: session {0}, side {1}, reason {2}", fittingSessionId, side, reason);
        // The state is updated before the facade call, so the side reads DeactivationRequired with
        // no tone from this point on. If deactivation then fails, ReportFault overwrites the
        // status with Deactivated.
        this.UpdateState(fittingSessionId, state =>
        {
            state.Status.Assign(side, InSituStatus.DeactivationRequired);
            state.IsTonePlaying.Assign(side, false);
        });

        bool deactivated;
        try
        {
            // The instrument reports Stopped through StatusChanged once deactivated.
            deactivated = this.inSituAudiometryManagerFacade.Value.TryDeactivateAsync(mediumConnectionId, port).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            this.Log().Error("ExitInSituMode failed: {0}", ex);
            deactivated = false;
        }

        // On success the status stays DeactivationRequired until StatusChanged reports Stopped,
        // which maps to Deactivated.
        if (!deactivated)
        {
            this.ReportFault(fittingSessionId, side);
        }
    }

    public void PlayTone(string fittingSessionId, StrictSide side, ToneType toneType, double frequency, double level)
    {
        if (!this.TryGetPort(fittingSessionId, side, out var mediumConnectionId, out var port))
        {
            this.Log().Warn("PlayTone: no connected instrument on side {0} in session {1}. Call ignored.", side, fittingSessionId);
            return;
        }

        // Assigned inside the update delegate so it is read from the state being committed. It
        // stays null when the session cannot be opened for write, which makes the offset 0.
        LevelMapping levelMapping = null;
        this.UpdateState(fittingSessionId, state =>
        {
            levelMapping = state.LevelMappings.HasSide(side) ? state.LevelMappings.Value(side) : null;
            // The stored values are whole numbers from Math.Round, which rounds halves to even: a
            // level of 62.5 is stored as 62, while the instrument is still given 62.5.
            state.Frequency = (int)Math.Round(frequency);
            state.Level = (int)Math.Round(level);
            state.ToneType = toneType;
            // The side is marked as playing before the switch below checks the tone type.
            state.IsTonePlaying.Assign(side, true);
        });

        // Signal and frequency are taken with two decimals by the instrument.
        double signalLevel = Math.Round(level + Offset(levelMapping, frequency), 2);
        // This runs after Offset has used the unrounded frequency, so the mapping lookup needs an
        // exact match. For example, level 40 at 1000 Hz with a mapping offset of 3.5 sends signal
        // level 43.5 at frequency 1000.
        frequency = Math.Round(frequency, 2);
        switch (toneType)
        {
            case ToneType.Continuous:
                this.inSituAudiometryManagerFacade.Value.StartPureTone(mediumConnectionId, port, signalLevel, frequency);
                break;
            case ToneType.Pulsed:
                this.inSituAudiometryManagerFacade.Value.StartPulsedTones(mediumConnectionId, port, signalLevel, frequency);
                break;
            default:
                // The instrument's facade plays pure and pulsed tones only.
                this.Log().Warn("PlayTone: tone type {0} is not played by the instrument. Call ignored.", toneType);
                break;
        }
    }

    public void StopTone(string fittingSessionId)
    {
        // The helper visits every side of the connection. Only sides marked as playing receive
        // StopTones.
        this.ForEachPlayingOrActiveSide(fittingSessionId, (mediumConnectionId, side, port, state) =>
        {
            if (state.IsTonePlaying.HasSide(side) && state.IsTonePlaying.Value(side))
            {
                this.inSituAudiometryManagerFacade.Value.StopTones(mediumConnectionId, port);
            }
        });
        // Replacing the whole Sideable clears the playing flag on every side. This also runs when
        // the helper above returned early.
        this.UpdateState(fittingSessionId, state => state.IsTonePlaying = new Sideable<bool>());
    }

    public void EnableTalkOver(string fittingSessionId)
    {
        this.ForEachPlayingOrActiveSide(fittingSessionId, (mediumConnectionId, side, port, state) =>
        {
            // Active includes TalkOver, so a side that is already talking over gets StartTalkOver
            // again.
            if (IsActive(state, side))
            {
                this.inSituAudiometryManagerFacade.Value.StartTalkOver(mediumConnectionId, port);
            }
        });
    }

    public void DisableTalkOver(string fittingSessionId)
    {
        this.ForEachPlayingOrActiveSide(fittingSessionId, (mediumConnectionId, side, port, state) =>
        {
            // Only a side whose last reported status was TalkOver is stopped. Its status changes
            // again only when the instrument reports a new state.
            if (state.Status.HasSide(side) && state.Status.Value(side) == InSituStatus.TalkOver)
            {
                this.inSituAudiometryManagerFacade.Value.StopTalkOver(mediumConnectionId, port);
            }
        });
    }

    /// <summary>
    /// The background noise the first in-situ activated instrument of the session measures.
    /// </summary>
    public Result<double> GetNoiseLevel(string sessionId)
    {
        // GetState returns a new empty state for a known session that holds none, so this null
        // check only catches unknown sessions.
        var state = this.GetState(sessionId);
        if (state == null || !this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(sessionId, out var mediumConnection))
        {
            return Result<double>.Failure($"No in-situ audiometry in session {sessionId}");
        }

        // The loop returns on its first active side, so when both sides are active only the first
        // side yielded by StrictSides is measured.
        foreach (var side in mediumConnection.ConnectionState.StrictSides().Where(side => IsActive(state, side)))
        {
            return this.inSituAudiometryManagerFacade.Value.GetBackgroundNoiseLevelLegacy(mediumConnection.MediumConnectionId, mediumConnection.ConnectionState.Value(side).CommunicationPort);
        }

        return Result<double>.Failure($"No instrument in in-situ mode in session {sessionId}");
    }

    public Result<Sideable<double[]>> GetAvailableFrequencies(string fittingSessionId)
    {
        var session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
        // A session without an instrument selection is rejected the same way as a missing session.
        if (session?.InstrumentSelection == null)
        {
            return Result<Sideable<double[]>>.Failure($"Invalid session id: {fittingSessionId}");
        }

        var frequencies = new Sideable<double[]>();
        foreach (var side in session.InstrumentSelection.StrictSides())
        {
            var bounds = this.inSituAudiometryEngine.Value.GetInSituAudiometryBounds(session, side);
            // A side whose engine bounds are null is left unassigned rather than given an empty
            // array.
            if (bounds != null)
            {
                frequencies.Assign(side, bounds.Frequencies);
            }
        }

        // The Sideable is converted implicitly into a successful result.
        return frequencies;
    }

    /// <summary>
    /// A side has an air-bone gap when its measured bone conduction threshold lies below the air conduction
    /// threshold at a frequency both audiograms hold.
    /// </summary>
    public Result<Sideable<bool>> HasAirBoneGap(string fittingSessionId)
    {
        var session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
        if (session?.InstrumentSelection == null)
        {
            return Result<Sideable<bool>>.Failure($"Invalid session id: {fittingSessionId}");
        }

        // Missing client data, patient or audiograms give false for every selected side instead of
        // a failure.
        var audiograms = session.ClientData?.ClinicalPatient?.MeasuredAudiograms;
        var gaps = new Sideable<bool>();
        foreach (var side in session.InstrumentSelection.StrictSides())
        {
            var set = audiograms != null && audiograms.HasSide(side) ? audiograms.Value(side) : null;
            var ac = set?.ACAudiogram;
            var bc = set?.BCAudiogram;
            // Bone values are paired with air values only at exactly equal frequencies. For
            // example, AC 30 and BC 20 at 1000 Hz is a gap, while a BC point at 1500 Hz with no AC
            // point there is ignored.
            bool gap = ac?.Frequencies != null && bc?.Frequencies != null &&
                       bc.Frequencies.Select((f, i) => (f, i)).Any(b => Array.IndexOf(ac.Frequencies, b.f) is var a && a >= 0 && bc.Values[b.i] < ac.Values[a]);
            gaps.Assign(side, gap);
        }

        return gaps;
    }

    public Result<Sideable<bool>> AreInstrumentsSupported(string fittingSessionId)
    {
        var session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
        if (session?.InstrumentSelection == null)
        {
            return Result<Sideable<bool>>.Failure($"Invalid session id: {fittingSessionId}");
        }

        var supported = new Sideable<bool>();
        foreach (var side in session.InstrumentSelection.StrictSides())
        {
            // Support is decided per selected side from that side's instrument key alone.
            supported.Assign(side, this.inSituAudiometryEngine.Value.IsInSituAudiometryAvailable(session.InstrumentSelection.Value(side).InstrumentKey));
        }

        return supported;
    }

    public Result<double> GetSoundLevelSafetyLimit()
    {
        return this.inSituAudiometryEngine.Value.GetInSituAudiometrySafetyLevel();
    }

    /// <summary>
    /// The noise rating bands of the manager's component configuration (NoiseRating elements with value, min and max, as
    /// the feedback measurement's noise ratings are configured); empty when the document is not there.
    /// </summary>
    public InSituAudiometryNoiseRatingConfigurationSet GetInSituAudiometryNoiseRatingSet(string fittingSessionId)
    {
        // Null when the document is absent; the null-coalescing below then yields an empty set of
        // ratings.
        var document = this.componentConfiguration.Value.TryGetConfigurationDocument("InSituAudiometryManager", "NoiseRatingConfiguration");
        // Enum.Parse and double.Parse throw on a missing or malformed value, min or max attribute,
        // so one bad element fails the whole call. Numbers are read with the invariant culture, so
        // 35.5 must use a dot.
        return new InSituAudiometryNoiseRatingConfigurationSet
        {
            NoiseRatings = (document?.Descendants("NoiseRating") ?? Enumerable.Empty<XElement>()).Select(rating => new InSituAudiometryNoiseRatingConfiguration
            {
                LevelIdentifier = Enum.Parse<InSituAudiometryNoiseRating>((string)rating.Attribute("value")),
                MinLevel = double.Parse((string)rating.Attribute("min"), CultureInfo.InvariantCulture),
                MaxLevel = double.Parse((string)rating.Attribute("max"), CultureInfo.InvariantCulture),
            }).ToArray(),
        };
    }

    /// <summary>
    /// The instrument's state on a port of a medium connection: Ready once in-situ mode is active, TalkOver while the
    /// microphone is on, Stopped once it has left in-situ mode.
    /// </summary>
    public void StatusChanged(string mediumSessionId, string port, MeasurementStatus state)
    {
        // The facade reports a medium session id and a port. The side is the one whose
        // communication port equals the reported port.
        var mediumConnection = this.mediumConnectionStorage.Value.GetMediumConnectionForRead(mediumSessionId);
        // Casting to StrictSide? lets FirstOrDefault return null, rather than a default side, when
        // no port matches.
        var side = mediumConnection?.ConnectionState?.StrictSides().Cast<StrictSide?>().FirstOrDefault(s => mediumConnection.ConnectionState.Value(s.Value).CommunicationPort == port);
        if (side == null)
        {
            this.Log().Warn("StatusChanged: no instrument on port {0} of medium connection {1}. Call ignored.", port, mediumSessionId);
            return;
        }

        var fittingSessionId = mediumConnection.FittingSessionId;
        // Every state other than Ready and TalkOver, Stopped included, maps to Deactivated.
        var status = state switch
        {
            MeasurementStatus.Ready => InSituStatus.Activated,
            MeasurementStatus.TalkOver => InSituStatus.TalkOver,
            _ => InSituStatus.Deactivated,
        };
        this.UpdateState(fittingSessionId, inSituState =>
        {
            inSituState.Status.Assign(side.Value, status);
            // Leaving in-situ mode also clears the side's playing flag; switching to TalkOver
            // keeps it.
            if (status == InSituStatus.Deactivated)
            {
                inSituState.IsTonePlaying.Assign(side.Value, false);
            }
        });

        // The application sees the side in in-situ mode (also while talking over) or stopped.
        if (state == MeasurementStatus.Ready)
        {
            this.callback?.InSituAudiometryStateChanged(fittingSessionId, side.Value, nameof(InSituModeStatus.InSitu));
        }
        else if (state == MeasurementStatus.Stopped)
        {
            // A TalkOver report, or any state other than Ready or Stopped, sends no event even
            // though the stored status has changed above.
            this.callback?.InSituAudiometryStateChanged(fittingSessionId, side.Value, nameof(InSituModeStatus.Stopped));
        }
    }

    /// <summary>
    /// The side's level offset at the frequency; 0 where the mapping holds none.
    /// </summary>
    private static double Offset(LevelMapping levelMapping, double frequency)
    {
        // Array.IndexOf needs an exact double match, so 999.99 finds no entry for 1000 and gives
        // an offset of 0.
        int index = levelMapping?.Frequencies == null ? -1 : Array.IndexOf(levelMapping.Frequencies, frequency);
        // The index is also checked against Offsets, because its length may differ from that of
        // Frequencies.
        return index >= 0 && levelMapping.Offsets != null && index < levelMapping.Offsets.Length ? levelMapping.Offsets[index] : 0;
    }

    // Because TalkOver counts as active, GetNoiseLevel and EnableTalkOver also accept a side that
    // is talking over.
    private static bool IsActive(InSituState state, StrictSide side) =>
        state.Status.HasSide(side) && (state.Status.Value(side) == InSituStatus.Activated || state.Status.Value(side) == InSituStatus.TalkOver);

    private void ReportFault(string fittingSessionId, StrictSide side)
    {
        // Both activation and deactivation failures end here: the status becomes Deactivated and
        // the application receives Error.
        this.UpdateState(fittingSessionId, state => state.Status.Assign(side, InSituStatus.Deactivated));
        this.callback?.InSituAudiometryStateChanged(fittingSessionId, side, nameof(InSituModeStatus.Error));
    }

    private void ForEachPlayingOrActiveSide(string fittingSessionId, Action<string, StrictSide, string, InSituState> action)
    {
        var state = this.GetState(fittingSessionId);
        // On this early return the action runs for no side, but StopTone still goes on to reset
        // the playing flags.
        if (state == null || !this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection))
        {
            this.Log().Warn("No in-situ audiometry in session {0}. Call ignored.", fittingSessionId);
            return;
        }

        // Every side listed in the connection state is passed to the action, and the action
        // chooses which sides to act on.
        foreach (var side in mediumConnection.ConnectionState.StrictSides())
        {
            action(mediumConnection.MediumConnectionId, side, mediumConnection.ConnectionState.Value(side).CommunicationPort, state);
        }
    }

    private bool TryGetPort(string fittingSessionId, StrictSide side, out string mediumConnectionId, out string port)
    {
        mediumConnectionId = null;
        port = null;
        // A missing connection, connection state or side each yields false with both outputs null.
        if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection) ||
            mediumConnection.ConnectionState == null || !mediumConnection.ConnectionState.HasSide(side))
        {
            return false;
        }

        mediumConnectionId = mediumConnection.MediumConnectionId;
        port = mediumConnection.ConnectionState.Value(side).CommunicationPort;
        // A side that exists but has no port also yields false, although mediumConnectionId is
        // already set by then.
        return port != null;
    }

    private InSituState GetState(string fittingSessionId)
    {
        var session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
        // Null only for an unknown session. A known session without stored state gets a new,
        // unsaved InSituState, so changes made to it are not kept.
        return session?.TemporaryData?.GetBinauralValue(InSituStateName) as InSituState ?? (session == null ? null : new InSituState());
    }

    /// <summary>
    /// Changes the session's in-situ state (created on first use) and commits it.
    /// </summary>
    private void UpdateState(string fittingSessionId, Action<InSituState> change)
    {
        // When the session cannot be opened for write, the failure is only logged and the change
        // delegate never runs.
        if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var transaction))
        {
            this.Log().Warn("Invalid session id: {0}", fittingSessionId);
            return;
        }

        // The using block disposes the transaction even if the change delegate throws before
        // Commit.
        using (transaction)
        {
            // Temporary data is created on the session when absent, so the first update also
            // creates the container.
            var temporaryData = transaction.Session.TemporaryData ??= new GenericSystemData();
            var state = temporaryData.GetBinauralValue(InSituStateName) as InSituState ?? new InSituState();
            change(state);
            // Written back explicitly, because a newly created state is not in the temporary data
            // until it is set here.
            temporaryData.SetBinauralValue(state, InSituStateName);
            transaction.Commit();
        }
    }
}
