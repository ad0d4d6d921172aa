/*
 * Reads a fitting session's instrument selection and its medium connection to report per-side
 * battery status and charging state for rechargeable instruments, and to handle battery
 * replacement. RefreshBatteryState starts asynchronous updates through the battery and utility
 * facades, and their completion callbacks read storage again before raising UI notifications.
 * Charging state is compared before and after an update so that only changed sides are reported.
 * Generation thresholds decide whether battery lifespans can be reset and how long the UI waits
 * after a replacement. Every service dependency is lazy, so it is resolved on its first use.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    [Export("Implementation", new[] { typeof(IBatteryManager) }, IsSingleton = true)]
    internal sealed class BatteryManager : IBatteryManager, ILoggable
    {
        // Instruments earlier than 5.0 count as pre-Polaris and get a longer UI delay after a
        // replacement. From 7.0 on, instruments are queried for charging state, and lifespan reset
        // is refused when no filtered side is earlier than 7.0.
        private static readonly Version Generation5Version = new Version(5, 0);
        private static readonly Version Generation7Version = new Version(7, 0);

        // Lazy wrappers defer creating each service until its Value is first read.
        private readonly Lazy<IBatteryUtlServiceFacade> batteryUtlServiceFacade;
        private readonly Lazy<IUtilityManagerFacade> utilityManager;
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
        private readonly Lazy<IUICallbacks> uiCallbacks;
        private readonly Lazy<IQueryConstantsModel> queryConstantsModel;

        public ILogging? Logging { get; private set; }

        [ImportingConstructor]
        public BatteryManager(Lazy<IBatteryUtlServiceFacade> batteryUtlServiceFacade,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IUtilityManagerFacade> utilityManager,
            Lazy<IUICallbacks> uiCallbacks,
            Lazy<IQueryConstantsModel> queryConstantsModel,
            [Instance(IsOptional = true)] ILogging<BatteryManager>? logging = null)
        {
            Logging = logging;

            this.batteryUtlServiceFacade = batteryUtlServiceFacade;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.utilityManager = utilityManager;
            this.uiCallbacks = uiCallbacks;
            this.queryConstantsModel = queryConstantsModel;
        }

        // Resets battery lifespans only for rechargeable sides, and only when at least one of them
        // is earlier than generation 7. Otherwise it logs a warning and raises no UI event.
        public void ConfirmBatteryReplacement(string fittingSessionId, StrictSide[] sides)
        {
            SessionData? session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                this.Log().WarnNoSession(fittingSessionId);
                return;
            }

            // Sides with no instrument selection, or whose rechargeability is unknown, are
            // dropped. Example: Left rechargeable and Right not gives [Left].
            var filteredSides = sides.Where(s =>
                {
                    Sideable<InstrumentSelectionData>? instrumentSelection = session.InstrumentSelection;
                    if (instrumentSelection == null)
                    {
                        return false;
                    }

                    InstrumentSelectionData? instr = instrumentSelection.Value(s);
                    bool? isRechargeable = instr?.InstrumentKey?.IsRechargeable();
                    return isRechargeable.HasValue && isRechargeable.Value;
                })
                .ToArray();

            // If no side is rechargeable, filteredSides is empty, Any is false, and the gen 7
            // warning path is taken. The null-forgiving operator relies on a non-empty filter,
            // which implies InstrumentSelection was non-null.
            if (filteredSides.Any(s => session.InstrumentSelection!
                    .Value(s)
                    .IsGenerationEarlierThan(Generation7Version)))
            {
                _ = this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection);
                // The reset covers all filtered sides, so a mixed pair also resets the newer side.
                // Example: Left gen 5 and Right gen 7 gives Any true, and both sides are reset.
                this.utilityManager.Value.ResetBatteryLifespans(mediumConnection!, filteredSides);
            }
            else
            {
                string errorMessage = $"Tried to call {nameof(IUtilityManagerFacade.ResetBatteryLifespans)} for gen 7.0 or higher. SessionId: {fittingSessionId}";
                this.Log().Warn(errorMessage);
                return;
            }

            // The pre-Polaris check uses the filtered sides, but the event below carries the
            // caller's full sides array.
            if (filteredSides.Any(s => IsPrePolarisInstrument(session.InstrumentSelection!.Value(s))))
            {
                // Extend the time to give silence -> impedance reset -> completion sequence a chance to finish
                this.uiCallbacks.Value.RaiseBatteryReplaced(fittingSessionId, sides, TimeSpan.FromSeconds(2));
            }
            else
            {
                this.uiCallbacks.Value.RaiseBatteryReplaced(fittingSessionId, sides);
            }
        }

        // Logs both sides when a status was obtained. If no status can be obtained, it falls back
        // to an empty per-side value.
        public Sideable<BatteryStatus>? GetBatteryStatus(string fittingSessionId)
        {
            if (this.TryGetBatteryStatus(fittingSessionId, out Sideable<BatteryStatus>? batteryStatus))
            {
                this.Log().Debug($"{nameof(BatteryManager)} - {GetBatteryStatusLogMessage(batteryStatus, StrictSide.Left)}");
                this.Log().Debug($"{nameof(BatteryManager)} - {GetBatteryStatusLogMessage(batteryStatus, StrictSide.Right)}");
                return batteryStatus;
            }

            return new Sideable<BatteryStatus>();
        }

        // Projects each side's status to its IsCharging flag. If no status can be obtained, it
        // falls back to an empty per-side value.
        public Sideable<bool>? IsBatteryCharging(string fittingSessionId)
        {
            if (this.TryGetBatteryStatus(fittingSessionId, out Sideable<BatteryStatus>? batteryStatus))
            {
                var isCharging = batteryStatus?.Select(chargingState => chargingState.IsCharging);
                this.Log().Debug($"{nameof(BatteryManager)} - {IsBatteryChargingLogMessage(isCharging, StrictSide.Left)}");
                this.Log().Debug($"{nameof(BatteryManager)} - {IsBatteryChargingLogMessage(isCharging, StrictSide.Right)}");
                return isCharging;
            }

            return new Sideable<bool>();
        }

        // Every early exit still raises a battery-status-changed event with whatever
        // GetBatteryStatus can report. The asynchronous updates are started but not awaited, so
        // this method returns before they finish.
        public void RefreshBatteryState(string fittingSessionId)
        {
            SessionData? session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session?.InstrumentSelection is null)
            {
                this.uiCallbacks.Value.RaiseBatteryStatusChanged(fittingSessionId, this.GetBatteryStatus(fittingSessionId));
                return;
            }

            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession? mediumConnection))
            {
                this.uiCallbacks.Value.RaiseBatteryStatusChanged(fittingSessionId, this.GetBatteryStatus(fittingSessionId));
                return;
            }

            Sideable<InstrumentSelectionData> rechargeableInstruments = BatteryManagerHelpers.GetRechargeableInstruments(session!);

            if (!rechargeableInstruments.Any())
            {
                this.Log().Warn($"No rechargeable instruments present is session {fittingSessionId}");
                this.uiCallbacks.Value.RaiseBatteryStatusChanged(fittingSessionId, this.GetBatteryStatus(fittingSessionId));
                return;
            }

            // Only generation 7 and later instruments take part in the charging-state update.
            StrictSide[] gen7OrHigherInstruments = rechargeableInstruments
                .SidesWhere(instr => instr != null && IsGeneration7OrHigher(instr))
                .ToArray();
            if (gen7OrHigherInstruments.Any())
            {
                // The state is captured before the update starts, so the callback can compare it
                // with the state it reads again from storage afterwards. Reading it later could
                // miss the change.
                Sideable<BatteryChargingState>? previousBatteryChargingState = mediumConnection.BatteryChargingState;
                this.batteryUtlServiceFacade.Value.UpdateBatteryChargingStateAsync(mediumConnection,
                    gen7OrHigherInstruments.ToArray(),
                    () =>
                    {
                        // A charging-state event is raised only when at least one side actually
                        // differs.
                        if (this.TryGetSidesWhereChargingStateChanged(fittingSessionId,
                                previousBatteryChargingState,
                                out StrictSide[]? sidesWithChargingStateChanged))
                        {
                            this.uiCallbacks.Value.RaiseBatteryChargingStateChanged(fittingSessionId, sidesWithChargingStateChanged);
                        }
                    });
            }

            // Lifespan and level updates cover every rechargeable side, whatever its generation.
            // The callback reports the freshly computed status.
            this.utilityManager.Value.UpdateBatteryLifeSpanAndLevelsAsync(mediumConnection,
                rechargeableInstruments.StrictSides().ToArray(),
                () => this.uiCallbacks.Value.RaiseBatteryStatusChanged(fittingSessionId, this.GetBatteryStatus(fittingSessionId)));
        }

        // Returns true with an empty per-side value when there is no session or instrument
        // selection. Returns false when there is no connection or when no side is connected, and
        // the public callers then build their own empty value.
        private bool TryGetBatteryStatus(string fittingSessionId, out Sideable<BatteryStatus>? batteryStatus)
        {
            batteryStatus = null;

            SessionData? session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session?.InstrumentSelection is null)
            {
                this.Log().WarnNoSession(fittingSessionId);
                batteryStatus = new Sideable<BatteryStatus>();
                return true;
            }

            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession? mediumConnection))
            {
                return false;
            }

            // If ConnectionState has no entries, All is true and the method reports failure.
            // Example: both sides Disconnected also gives false.
            if (mediumConnection.ConnectionState.AsEnumerable().All(connectionState => connectionState.ConnectionStatus != InstrumentConnectionStatus.Connected))
            {
                this.Log().Debug("Not able to retrieve battery status - no instruments connected");
                return false;
            }

            // Status is computed only for the rechargeable instruments, using the query constants
            // model.
            Sideable<InstrumentSelectionData> rechargeableInstruments = BatteryManagerHelpers.GetRechargeableInstruments(session!);

            batteryStatus = mediumConnection.GetBatteryStatus(rechargeableInstruments, this.queryConstantsModel);

            return true;
        }

        // Compares the charging state captured before an update with the current one in connection
        // storage. Returns true only when at least one side changed.
        private bool TryGetSidesWhereChargingStateChanged(string fittingSessionId,
            Sideable<BatteryChargingState>? previousBatteryChargingState,
            out StrictSide[] sidesWithChargingStateChanged)
        {
            StrictSide[] GetSidesWhereBatteryChargingStateIsDifferent(Sideable<BatteryChargingState>? chargingStatesA, Sideable<BatteryChargingState>? chargingStatesB)
            {
                return new[] { StrictSide.Left, StrictSide.Right }
                    .Where(side =>
                    {
                        // If both snapshots are missing, nothing counts as changed. If exactly one
                        // is missing, every side counts as changed.
                        if (chargingStatesA is null && chargingStatesB is null)
                        {
                            return false;
                        }

                        if (chargingStatesA is null || chargingStatesB is null)
                        {
                            return true;
                        }

                        BatteryChargingState? cA = chargingStatesA.Value(side);
                        BatteryChargingState? cB = chargingStatesB.Value(side);

                        // Equal charging flags fall through to comparing full-charge flags.
                        // Example: Left charging/not-full before and charging/full after reports
                        // Left. A side missing in both compares null with null, so it counts as
                        // unchanged.
                        if (cA?.IsCharging == cB?.IsCharging)
                        {
                            return cA?.IsFullyCharged != cB?.IsFullyCharged;
                        }

                        return true;
                    })
                    .ToArray();
            }

            // Assigned first so the out value is an empty array when the connection lookup fails.
            sidesWithChargingStateChanged = Array.Empty<StrictSide>();

            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession? mediumConnection))
            {
                return false;
            }

            Sideable<BatteryChargingState>? newState = mediumConnection.BatteryChargingState;
            sidesWithChargingStateChanged = GetSidesWhereBatteryChargingStateIsDifferent(previousBatteryChargingState, newState);

            return sidesWithChargingStateChanged.Any();
        }

        private string GetBatteryStatusLogMessage(Sideable<BatteryStatus>? status, StrictSide side)
        {
            // The IsFullyCharged part is appended only when the side is charging. Example:
            // IsCharging false gives a message ending at "IsCharging -> False".
            bool isCharging = status?.Value(side)?.IsCharging is true;
            string statusLevels = $"{side} HI battery status: " +
                                  $"Level -> {status?.Value(side)?.Level}, " +
                                  $"Lifespan -> {status?.Value(side)?.Lifespan}, " +
                                  $"Condition -> {status?.Value(side)?.Condition}, " +
                                  $"TooLowForFitting -> {status?.Value(side)?.IsBatteryLevelTooLowForFitting}, " +
                                  $"IsCharging -> {status?.Value(side)?.IsCharging}";
            string fullyChargedStatus = isCharging ? $", IsFullyCharged -> {status?.Value(side)?.IsFullyCharged}" : string.Empty;
            return statusLevels + fullyChargedStatus;
        }

        // A null status or missing side prints an empty value after the arrow.
        private string IsBatteryChargingLogMessage(Sideable<bool>? status, StrictSide side) =>
            $"{side} IsCharging -> {status?.Value(side)}";

        // Versions from 5.0 up to below 7.0 are neither pre-Polaris nor generation 7 or higher.
        private static bool IsPrePolarisInstrument(InstrumentSelectionData instrument) => instrument.IsGenerationEarlierThan(Generation5Version);

        private static bool IsGeneration7OrHigher(InstrumentSelectionData instrument) => instrument.IsGenerationOrLater(Generation7Version);
    }
}
