/*
 * Manages the spoken notification language packages on a session's hearing instruments. It reads
 * package information from the connected instruments, has the engine find conflicts, and reports
 * them as warnings through the event broker. It also builds a per-side summary from the session's
 * temporary data, clears the related notification center messages, estimates update duration and
 * starts package updates. GetConnectedSides gates every instrument operation: it returns null when
 * the session has no medium connection, and an empty side list for an emulator connection or an
 * instrument selection older than generation 7.2. The deviceDataUpdateCallbacks field holds the
 * callbacks of the most recently started update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine.SpokenNotificationPackages;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// Spoken Notification Package service manager.
    /// </summary>
    [Export(typeof(SpokenNotificationDduPackageManager), IsSingleton = true)]
    public class SpokenNotificationDduPackageManager : ILoggable
    {
        /// <summary>
        /// Name of the binaural value entry in the session's temporary data that holds the stored
        /// packages; both package lookups below search for it.
        /// </summary>
        private const string SpokenNotificationPackagesName = "SpokenNotificationPackages";

        private readonly ISpokenNotificationEngine spokenNotificationEngine;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IFittingEngineEventBroker fittingEngineEventBroker;
        private readonly DeviceDataUpdateCallbacks.Factory deviceDataUpdateCallbacksFactory;
        /// <summary>
        /// Not readonly: each update that passes the presence check disposes the previous instance
        /// and stores a new one here.
        /// </summary>
        private DeviceDataUpdateCallbacks deviceDataUpdateCallbacks;
        /// <summary>
        /// Lazy, so the connection manager is resolved only when AllInstrumentsPresent first sends
        /// a heartbeat.
        /// </summary>
        private readonly Lazy<IHIConnectionManager> hiConnectionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpokenNotificationDduPackageManager"/> class.
        /// </summary>
        /// <param name="spokenNotificationEngine">Spoken notification engine.</param>
        /// <param name="mediumConnectionStorage">Medium connection storage.</param>
        /// <param name="fittingEngineEventBroker">Fitting engine event broker.</param>
        /// <param name="deviceDataUpdateCallbacksFactory">Factory for the DduUpdatePackage storage.</param>
        /// <param name="hiConnectionManager">Hearing instrument connection manager.</param>
        /// <param name="logger">Logger.</param>
        [ImportingConstructor]
        public SpokenNotificationDduPackageManager(
            ISpokenNotificationEngine spokenNotificationEngine,
            IMediumConnectionStorage mediumConnectionStorage,
            IFittingEngineEventBroker fittingEngineEventBroker,
            DeviceDataUpdateCallbacks.Factory deviceDataUpdateCallbacksFactory,
            [Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager,
            [Instance(IsOptional = true)] ILogging<SpokenNotificationDduPackageManager> logger = null)
        {
            this.spokenNotificationEngine = spokenNotificationEngine;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.fittingEngineEventBroker = fittingEngineEventBroker;
            this.deviceDataUpdateCallbacksFactory = deviceDataUpdateCallbacksFactory;
            this.hiConnectionManager = hiConnectionManager;
            Logging = logger;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        public ILogging Logging { get; }

        /// <summary>
        /// Reads the spoken notification instrument data.
        /// </summary>
        /// <param name="sessionDataTransaction">The session data transaction.</param>
        public void ReadSpokenNotificationPackageInformation(ISessionDataTransaction sessionDataTransaction)
        {
            // Null means no medium connection. An empty list means emulator, an older generation
            // or nothing connected.
            var connectedSides = GetConnectedSides(sessionDataTransaction.Session);

            // When there is nothing to read, the read is skipped, but conflict evaluation and the
            // read event below still run.
            if (connectedSides != null && connectedSides.Value.Item1.Any())
            {
                // Blocks the calling thread until the engine has finished reading, so the
                // following steps only run after the read is complete.
                spokenNotificationEngine.ReadLanguagePackageInfoAsync(
                    sessionDataTransaction.Session,
                    connectedSides.Value.Item2,
                    connectedSides.Value.Item1).ConfigureAwait(false).GetAwaiter().GetResult();
            }

            // Raises its warnings before the read event is sent to the fitting session.
            EvaluateSpokenNotificationConflicts(sessionDataTransaction);

            fittingEngineEventBroker.SpokenNotificationLanguagePackageInfoReadEvent(sessionDataTransaction.FittingSessionId);
        }

        /// <summary>
        /// Asks the engine to discover conflicts, then warns from the stored packages.
        /// TooManySpokenNotificationFilesOnDevice on either side of any pair takes precedence: it
        /// raises exactly one warning and suppresses all other conflicts.
        /// </summary>
        public void EvaluateSpokenNotificationConflicts(ISessionDataTransaction sessionDataTransaction)
        {
            spokenNotificationEngine.DiscoverSpokenNotificationConflicts(sessionDataTransaction.Session);

            // Without a stored packages entry, nothing is reported.
            var packages = GetSpokenNotificationPackages(sessionDataTransaction.Session);

            if (packages != null)
            {
                if (packages.SpokenNotificationConflicts.Any(conflicts => conflicts.Left == SpokenNotificationConflictId.TooManySpokenNotificationFilesOnDevice ||
                                                                          conflicts.Right == SpokenNotificationConflictId.TooManySpokenNotificationFilesOnDevice))
                {
                    fittingEngineEventBroker.SpokenNotificationWarning(sessionDataTransaction.Session.SessionId, SpokenNotificationConflictId.TooManySpokenNotificationFilesOnDevice.ToString());
                }
                else
                {
                    // Each pair with at least one conflict raises at most one warning. Several
                    // pairs with the same id raise it repeatedly.
                    foreach (var conflict in packages.SpokenNotificationConflicts.Where(c => c.Left != SpokenNotificationConflictId.None || c.Right != SpokenNotificationConflictId.None))
                    {
                        // Left wins when both sides have a conflict. For example, Left =
                        // SpokenNotificationMustBeUpdated with Right =
                        // UnsupportedSubscriptionAndDevice only warns
                        // SpokenNotificationMustBeUpdated.
                        var uniqueConflict = conflict.Left == SpokenNotificationConflictId.None ? conflict.Right : conflict.Left;

                        // Conflict ids not listed here raise no warning.
                        switch (uniqueConflict)
                        {
                            case SpokenNotificationConflictId.UnsupportedSubscriptionAndDevice:
                                fittingEngineEventBroker.SpokenNotificationWarning(sessionDataTransaction.Session.SessionId, SpokenNotificationConflictId.UnsupportedSubscriptionAndDevice.ToString());
                                break;
                            case SpokenNotificationConflictId.SpokenNotificationMustBeUpdated:
                                fittingEngineEventBroker.SpokenNotificationWarning(sessionDataTransaction.Session.SessionId, SpokenNotificationConflictId.SpokenNotificationMustBeUpdated.ToString());
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the spoken notification information.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <returns> The SpokenNotificationPackage per side.</returns>
        public Sideable<SpokenNotificationPackage> GetSpokenNotificationPackageInformation(SessionData sessionData)
        {
            // Returned empty when there is no medium connection, no connected side or no stored
            // packages.
            var spokenNotificationPackages = new Sideable<SpokenNotificationPackage>();
            var connectedSides = GetConnectedSides(sessionData);
            if (connectedSides != null && connectedSides.Value.Item1.Any())
            {
                // Same conflict string for every side; it stays "None" unless a conflict is found
                // below.
                var conflictId = SpokenNotificationConflictId.None.ToString();
                // A direct cast, unlike GetSpokenNotificationPackages: data of another type throws
                // InvalidCastException, and SingleOrDefault throws if two entries share the name.
                var packages = (SpokenNotificationPackages)sessionData.TemporaryData?.BinauralValues?
                              .SingleOrDefault(bv => bv.Name == SpokenNotificationPackagesName)?.Data;

                if (packages != null)
                {
                    if (packages.SpokenNotificationConflicts is { } && packages.SpokenNotificationConflicts.Any())
                    {
                        // Only the first conflict pair is examined; its first non-None id is
                        // applied to all sides. If that pair holds only None, FirstOrDefault
                        // yields the enum's default value.
                        conflictId =
                            packages.SpokenNotificationConflicts.FirstOrDefault()
                                .AsEnumerable()
                                .FirstOrDefault(cid => cid != SpokenNotificationConflictId.None)
                                .ToString();
                    }

                    foreach (var side in packages.StrictSides())
                    {
                        spokenNotificationPackages.Assign(side, new SpokenNotificationPackage
                        {
                            Language = packages.Value(side).Language,
                            CurrentVersion = packages.Value(side).DduPackageVersion?.ToString(2),
                            NewVersion = packages.Value(side).NewVersion?.ToString(2),
                            SpearkerType = packages.Value(side).SpeakerType,
                            ConflictId = conflictId,
                        });
                    }
                }
            }

            return spokenNotificationPackages;
        }

        /// <summary>
        /// Clears all unsolicited spoken notification messages.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        /// <param name="side">Strict side.</param>
        public void ClearAllSpoNoNotificationCenterMessages(ISessionDataTransaction sessionData, StrictSide side)
        {
            // Stored package info is removed for the given side only. The three conflict messages
            // are removed for the whole fitting session, whatever the side.
            spokenNotificationEngine.RemoveLanguagePackageInfoFromTemporaryData(sessionData.Session, side);

            fittingEngineEventBroker.RemoveNotificationCenterMessage(sessionData.FittingSessionId, SpokenNotificationConflictId.UnsupportedSubscriptionAndDevice.ToString());
            fittingEngineEventBroker.RemoveNotificationCenterMessage(sessionData.FittingSessionId, SpokenNotificationConflictId.SpokenNotificationMustBeUpdated.ToString());
            fittingEngineEventBroker.RemoveNotificationCenterMessage(sessionData.FittingSessionId, SpokenNotificationConflictId.TooManySpokenNotificationFilesOnDevice.ToString());
        }

        /// <summary>
        /// Store Current Data in FW Upgrade Temporary Data.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public void StoreCurrentDataInFwUpgradeTemporaryData(SessionData sessionData)
        {
            // Delegates to the engine's firmware upgrade handler; the wrapper commits the session
            // afterwards.
            spokenNotificationEngine.FwUpgradeTemporaryDataHandler.StoreCurrentDataInFwUpgradeTemporaryData(sessionData);
        }

        /// <summary>
        /// Restore FW Upgrade temporaray data to current data.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        public void RestoreFwUpgradeTemporaryDataToCurrentData(SessionData sessionData)
        {
            // Counterpart of StoreCurrentDataInFwUpgradeTemporaryData, using the same engine
            // handler.
            spokenNotificationEngine.FwUpgradeTemporaryDataHandler.RestoreFwUpgradeTemporaryDataToCurrentData(sessionData);
        }

        /// <summary>
        /// The nullable tuple separates "no connection" (null) from "connection but no usable
        /// sides" (empty list).
        /// </summary>
        private (IEnumerable<StrictSide> /*ConnectedSide*/, MediumConnectionSession /*Medium Session*/)? GetConnectedSides(
            SessionData sessionData)
        {
            if (!mediumConnectionStorage.TryFindMediumConnectionId(sessionData.SessionId, out string mediumId))
            {
                this.Log().Warn("MediumConnectionId was not found.");
                return null;
            }

            // The id can exist while its session is gone, so the null case is checked separately.
            var mediumSession = mediumConnectionStorage.GetMediumConnectionForRead(mediumId);

            if (mediumSession == null)
            {
                this.Log().Warn("MediumConnectionSession was not found.");
                return null;
            }

            // Emulator connections return the medium session with no sides. Reads and updates are
            // then skipped, and duration estimates use zero sides.
            if (mediumSession.MediumConnectionString.Contains("Emulator"))
            {
                return (Array.Empty<StrictSide>(), mediumSession);
            }

            // Only the first instrument selection entry is checked. A missing entry counts as
            // older than 7.2.
            var instrumentSelectionData = sessionData.InstrumentSelection.AsEnumerable().FirstOrDefault();
            if (!(instrumentSelectionData?.IsGenerationOrLater(new Version(7, 2)) ?? false))
            {
                return (Array.Empty<StrictSide>(), mediumSession);
            }

            // Only sides whose connection status is Connected are kept; null side states are
            // excluded.
            return (mediumSession.ConnectionState.SidesWhere(cs => cs?.ConnectionStatus == InstrumentConnectionStatus.Connected), mediumSession);
        }

        private static SpokenNotificationPackages GetSpokenNotificationPackages(SessionData sessionData)
        {
            // `as` yields null when the entry holds another type, which
            // EvaluateSpokenNotificationConflicts treats as no packages.
            var binauralValue = sessionData.TemporaryData?.BinauralValues?.SingleOrDefault(bv => bv.Name == SpokenNotificationPackagesName)?.Data;
            return binauralValue as SpokenNotificationPackages;
        }

        /// <summary>
        /// Gets the expected update duration in seconds.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        /// <param name="communicationMedium">Communication medium.</param>
        /// <param name="isHighSpeed">High speed enabled or not.</param>
        /// <returns>Expected update duration in seconds.</returns>
        public int GetExpectedUpdateDuration(SessionData sessionData, CommunicationMedium communicationMedium, bool isHighSpeed)
        {
            var connectedSides = GetConnectedSides(sessionData);
            if (connectedSides != null)
            {
                // The count of connected sides drives the estimate. For example, both ears
                // connected passes 2; emulator passes 0.
                return EstimatedDduUpdateTime.GetEstimatedUpdateTime(connectedSides.Value.Item1.AsEnumerable().Count(), communicationMedium, isHighSpeed);
            }
            else
            {
                // No medium connection gives 0 seconds.
                return default;
            }
        }

        /// <summary>
        /// Writes the given language package to the instrument on each of the given sides; the
        /// progress and the end of the update are reported through the device data update callbacks.
        /// </summary>
        public void UpdateSpokenNotificationPackages(SessionData sessionData, CommunicationMedium communicationMedium, bool isHighSpeed, StrictSide[] sides, Sideable<string> language, Sideable<string> speakerType)
        {
            // Returns silently, without notifying callbacks, when there is no medium connection.
            var connectedSides = GetConnectedSides(sessionData);
            if (connectedSides == null)
            {
                return;
            }

            var mediumSession = connectedSides.Value.Item2;
            var ports = new Sideable<string>();
            // Only requested sides that are also connected get a port. For example, sides {Left,
            // Right} with only Right connected updates only Right.
            foreach (var side in sides.Intersect(connectedSides.Value.Item1))
            {
                ports.Assign(side, mediumSession.ConnectionState.Value(side).CommunicationPort);
            }

            // This check runs before new callbacks are created, so a refused start leaves the
            // previous callbacks untouched.
            if (!ports.StrictSides().Any() || !AllInstrumentsPresent(ports, mediumSession.MediumConnectionId))
            {
                this.Log().Warn("\nSPONO: Language package update not started: instrument not present.");
                return;
            }

            // Disposes the previous callbacks before replacing them, so only one set exists at a
            // time.
            deviceDataUpdateCallbacks?.Dispose();
            deviceDataUpdateCallbacks = deviceDataUpdateCallbacksFactory(
                new DeviceDataUpdateCallbacksTargetInformation(sessionData.SessionId, mediumSession.MediumConnectionId, mediumSession.MediumConnectionString, ports),
                communicationMedium,
                isHighSpeed);

            foreach (var side in ports.StrictSides())
            {
                // Language and speaker type are read per side; each requested side needs a value
                // in both. A refused side reports a failed start and the loop continues with the
                // next side.
                if (!spokenNotificationEngine.UpdateLanguagePackage(sessionData, mediumSession, deviceDataUpdateCallbacks, side, language.Value(side), speakerType.Value(side)))
                {
                    deviceDataUpdateCallbacks.NotifyUpdateFailedToStart(ports.Value(side));
                }
            }
        }

        /// <summary>
        /// Select is lazy and All stops at the first absent instrument, so later ports are not
        /// pinged. Each heartbeat is awaited synchronously in turn.
        /// </summary>
        private bool AllInstrumentsPresent(Sideable<string> ports, string mediumId)
        {
            try
            {
                return ports.Select(port =>
                        hiConnectionManager.Value.HeartbeatAsync(mediumId, port))
                        .All(success => success.GetAwaiter().GetResult().InstrumentPresent);
            }
            catch (TaskCanceledException)
            {
                // A cancelled heartbeat counts as absent; other exceptions propagate to the
                // caller.
                return false;
            }
        }
    }
}
