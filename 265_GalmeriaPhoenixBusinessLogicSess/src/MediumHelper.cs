/*
 * Manages the medium connection tied to a fitting session through the connection storage and the
 * connect engine. It can tear the connection down, hand it to another session id, or copy
 * detection data between sessions. When one session replaces another, it compares each connected
 * side's selected instrument between the two sessions and disconnects the sides whose instrument
 * type differs. Changes made inside a write transaction are saved only when `Commit` is called.
 * The transaction is disposed by a `using` block in every case.
 */
using System.Collections.Concurrent;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

#pragma warning disable CA1031

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[Export(typeof(IMediumHelper), IsSingleton = true)]
public class MediumHelper : IMediumHelper, ILoggable
{
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    private readonly IConnectEngineWrapper connectEngine;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public MediumHelper(IMediumConnectionStorage mediumConnectionStorage, IConnectEngineWrapper connectEngine, [Instance(IsOptional = true)] ILogging<MediumHelper> logging = null)
    {
        this.mediumConnectionStorage = mediumConnectionStorage;
        this.connectEngine = connectEngine;
        Logging = logging;
    }

    public bool TryFindMediumConnectionForRead(string sessionId, out MediumConnectionSession? mediumConnectionSession)
    {
        return mediumConnectionStorage.TryFindMediumConnectionForRead(sessionId, out mediumConnectionSession);
    }

    /// <summary>
    /// Does nothing when the session has no medium connection. Otherwise it disconnects the
    /// instruments, releases the medium and deletes the stored connection, in that order. Any
    /// exception is logged and swallowed, so a failing step skips the steps after it.
    /// </summary>
    public async Task DisconnectInstrument(string sessionId)
    {
        if (!this.TryFindMediumConnectionForRead(sessionId, out var mediumConnectionSession))
            return;

        try
        {
            await connectEngine.DisconnectInstruments(mediumConnectionSession!)
                .ConfigureAwait(false);
            await connectEngine.ReleaseMedium(mediumConnectionSession!)
                .ConfigureAwait(false);

            if (!mediumConnectionStorage.TryDeleteMediumConnection(mediumConnectionSession!.MediumConnectionId))
            {
                this.Log().Error($"Unable to TryDeleteMediumConnection('{mediumConnectionSession.MediumConnectionId}')");
            }
        }
        catch (Exception e)
        {
            this.Log().Error(nameof(DisconnectInstrument), e);
        }
    }

    /// <summary>
    /// Re-points the connection stored under the source session to the destination session id and
    /// commits; it only logs when the source has no connection.
    /// </summary>
    public void TransferMediumConnection(string destinationSessionId, string sourceSessionId)
    {
        if (mediumConnectionStorage.TryFindMediumConnectionForWrite(sourceSessionId, out var mcTx))
        {
            using (mcTx)
            {
                this.Log().Debug($"Transferring medium connection: source session = {sourceSessionId}, target session = {destinationSessionId}");
                mcTx.Session!.FittingSessionId = destinationSessionId;
                mcTx.Commit();
            }
        }
        else
        {
            this.Log().Debug($"Transferring medium connection was not possible because session {sourceSessionId} is not associated with medium! Destination session id {destinationSessionId}");
        }
    }

    /// <summary>
    /// Works on the destination session's connection. It returns early when that connection has no
    /// state, or when the source session or its selection is null.
    /// </summary>
    public void ValidateInstrumentConnection(SessionData? sourceSession, SessionData? destinationSession)
    {
        if (destinationSession is null)
            return;

        if (mediumConnectionStorage.TryFindMediumConnectionForWrite(
                destinationSession.SessionId, out var mcTx))
        {
            using (mcTx)
            {
                if (mcTx.Session is null || !mcTx.Session.ConnectionState.Any())
                    return;

                var sourceSelection = sourceSession?.InstrumentSelection;
                if (sourceSelection is null)
                    return;

                var destinationSelection = destinationSession.InstrumentSelection;

                var mediumConnectionId = mcTx.Session.MediumConnectionId;
                // A concurrent queue is used because sides are checked in parallel and may enqueue
                // at the same time.
                var sidesToDisconnect = new ConcurrentQueue<StrictSide>();

                Parallel.ForEach(mcTx.Session.ConnectionState.StrictSides(), side =>
                {
                    if (MediumSessionChanged(mcTx, side, mediumConnectionId, sourceSelection, destinationSelection))
                        sidesToDisconnect.Enqueue(side);
                });

                // Disconnects only the changed sides, blocking until the engine finishes, and
                // commits only when at least one side was disconnected.
                if (sidesToDisconnect.Count > 0)
                {
                    connectEngine.DisconnectInstruments(mcTx.Session, sidesToDisconnect.ToArray()).Wait();
                    mcTx.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Copies the reference, so the destination gets null when the source session is null.
    /// </summary>
    public void TransferCommunicationMediumDetectionData(SessionData? sourceSession, SessionData destinationSession)
    {
        destinationSession.CommunicationMediumDetectionData = sourceSession?.CommunicationMediumDetectionData;
    }

    /// <summary>
    /// True only for a side that is not `InstrumentNotConnected`, has a non-empty communication
    /// port, and whose selected instrument type differs between source and destination. An empty
    /// port is logged and treated as unchanged.
    /// </summary>
    private bool MediumSessionChanged(IMediumConnectionSessionTransaction mcTx, StrictSide side, string mediumConnectionId, Sideable<InstrumentSelectionData>? sourceSelection, Sideable<InstrumentSelectionData>? destinationSelection)
    {
        var connectionState = mcTx.Session!.ConnectionState.Value(side)!;
        if (connectionState.ConnectionStatus == InstrumentConnectionStatus.InstrumentNotConnected)
            return false;

        if (string.IsNullOrEmpty(connectionState.CommunicationPort))
        {
            this.Log().Error($"Empty port on {side}, mediumConnectionId:{mediumConnectionId}");

            return false;
        }

        var sourceInstrument = sourceSelection?.Value(side)?.InstrumentKey;
        var destinationInstrument = destinationSelection?.Value(side)?.InstrumentKey;
        return !SameInstrumentType(destinationInstrument, sourceInstrument);
    }

    /// <summary>
    /// Two keys without properties count as the same type, and one missing properties counts as
    /// different. Otherwise a compatibility check that considers removable speakers decides.
    /// </summary>
    private static bool SameInstrumentType(HipcConfiguration? key1, HipcConfiguration? key2)
    {
        if (key1?.Properties == null)
            return key2?.Properties == null;
        if (key2?.Properties == null)
            return false;

        return key1.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(key2);
    }
}
