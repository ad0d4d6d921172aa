/*
 * Reads battery charging state and manages battery-event subscriptions for the left and/or right
 * instrument of a medium connection session, calling the battery UTL service once per requested
 * side. For a read, the per-side tasks are started together, awaited one side after another and
 * turned into BatteryChargingState values. The combined result is then written to the stored
 * session by an action queued on the fitting session's action queue. That action re-checks the
 * instrument serial numbers captured at enqueue time and writes only through a storage
 * transaction. Subscription calls are skipped per side when the instrument lacks charger fitting
 * support or is not connected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    ///     Interface facade to invoke generic methods on the Battery service UTL in the hardware abstraction layer (HAL) using supported
    ///     params.
    /// </summary>
    /// <remarks>
    ///     It is expected to be an opaque facade towards the MPA, being call-oriented, but demanding a single available
    ///     implementation at runtime based on what is supported and what is not in the MPH configuration content.
    /// </remarks>
    [Export(typeof(IBatteryUtlServiceFacade), IsSingleton = true)]
    public sealed class BatteryUtlServiceFacade : IBatteryUtlServiceFacade, ILoggable
    {
        private readonly IActionQueue actionQueue;
        private readonly IBatteryUtlService batteryUtlService;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;
        private readonly IQueryHipcModel queryHipcModel;
        public ILogging Logging { get; }

        [ImportingConstructor]
        public BatteryUtlServiceFacade(IActionQueue actionQueue, IBatteryUtlService batteryUtlService, IMediumConnectionStorage mediumConnectionStorage,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration, IQueryHipcModel queryHipcModel, ILogging<IBatteryUtlServiceFacade> logging = null)
        {
            this.actionQueue = actionQueue;
            this.batteryUtlService = batteryUtlService;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
            this.queryHipcModel = queryHipcModel;
            Logging = logging;
        }

        /// <summary>
        ///     <see cref="IUpdateBatteryChargingStateOfInstrumentUtlService.UpdateBatteryChargingStateAsync" />
        /// </summary>
        public Task UpdateBatteryChargingStateAsync(MediumConnectionSession mediumConnectionSession, StrictSide[] sides,
            Action continuation = null)
        {
            this.Log().Debug("UpdateBatteryChargingStateAsync: enter");
            // Returns at once when the session is null or no side is connected; nothing is read or
            // queued.
            if (!HasConnection(mediumConnectionSession))
            {
                this.Log().Debug("UpdateBatteryChargingStateAsync: No instruments connected. Call ignored");
                return Task.CompletedTask;
            }

            // The delegate runs right away for each requested side, so both reads are already in
            // flight before either is awaited.
            var getBatteryChargingStatePerSide = CreateSideableTaskFromTaskDelegate(sides, side => GetBatteryChargingStateForSideAsync(mediumConnectionSession, side));
            
            // The returned task ends once the update is handed to the action queue, not
            // necessarily after the session write; the continuation runs inside the queued action.
            return CompleteTasksAndEnqueueResultsOnFittingSession(mediumConnectionSession, getBatteryChargingStatePerSide, continuation);
        }

        /// <summary>
        ///     <see cref="ISubscribeToBatteryChangedStateEventUtlService.SubscribeToBatteryChangedStateEventAsync" />
        /// </summary>
        public async Task SubscribeToBatteryChangedStateEventAsync(MediumConnectionSession mediumConnectionSession, params StrictSide[] sides)
        {
            // The checks run per side inside the delegate, with support tested before connection:
            // an unsupported side logs at Debug and a supported but disconnected side logs at
            // Warn.
            await Task.WhenAll(CreateSideableTaskFromTaskDelegate(sides, side => {
                    if (!IsFittingInTheChargerSupported(mediumConnectionSession, side))
                    {
                        this.Log().Debug($"Subscription to event '{BatteryUtlService.KnownEvents.ChangedBatteryState}' skipped for {side} side." +
                            $"Fitting in the charger not supported for instrument at {side} side.");
                        return Task.CompletedTask;
                    }

                    if (!IsInstrumentConnected(mediumConnectionSession, side))
                    {
                        this.Log().Warn($"Subscription to event '{BatteryUtlService.KnownEvents.ChangedBatteryState}' skipped for {side} side." +
                            $"Instrument is not connected at {side} side.");
                        return Task.CompletedTask;
                    }
                    
                    return batteryUtlService.SubscribeToEventAsync(mediumConnectionSession, BatteryUtlService.KnownEvents.ChangedBatteryState, side);
                    })
                .AsEnumerable()).ConfigureAwait(false);
        }

        /// <summary>
        ///     <see cref="ISubscribeToBatteryChangedStateEventUtlService.UnsubscribeFromBatteryChangedStateEventAsync" />
        /// </summary>
        public async Task UnsubscribeFromBatteryChangedStateEventAsync(MediumConnectionSession mediumConnectionSession, params StrictSide[] sides)
        {
            // Uses the same per-side gating as subscribing, so a side skipped at subscription is
            // also skipped here.
            await Task.WhenAll(CreateSideableTaskFromTaskDelegate(sides, side => {
                    if (!IsFittingInTheChargerSupported(mediumConnectionSession, side))
                    {
                        this.Log().Debug($"Unsubscribe from event '{BatteryUtlService.KnownEvents.ChangedBatteryState}' skipped for {side} side." +
                            $"Fitting in the charger not supported for instrument at {side} side.");
                        return Task.CompletedTask;
                    }

                    if (!IsInstrumentConnected(mediumConnectionSession, side))
                    {
                        this.Log().Warn($"Unsubscribe from event '{BatteryUtlService.KnownEvents.ChangedBatteryState}' skipped for {side} side." +
                            $"Instrument is not connected at {side} side.");
                        return Task.CompletedTask;
                    }
                    
                    return batteryUtlService.UnsubscribeFromEventAsync(mediumConnectionSession, BatteryUtlService.KnownEvents.ChangedBatteryState, side);
                    })
                .AsEnumerable()).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Starts from a default BatteryChargingState, so a null read still yields a non-null state
        /// for that side instead of leaving it out.
        /// </summary>
        private async Task<BatteryChargingState> GetBatteryChargingStateForSideAsync(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            var batteryChargingState = new BatteryChargingState();
            
            var fastBatteryInfo = await batteryUtlService.GetFastChangingBatteryInfo(mediumConnectionSession, side).ConfigureAwait(false);
            if (fastBatteryInfo != null)
            {
                // Charging is taken as the opposite of discharging: for example, IsDischarging
                // false and IsChargingDone true give IsCharging true and IsFullyCharged true.
                batteryChargingState.IsCharging = !fastBatteryInfo.IsDischarging; 
                batteryChargingState.IsFullyCharged = fastBatteryInfo.IsChargingDone;
            }

            return batteryChargingState;
        }
        
        private async Task CompleteTasksAndEnqueueResultsOnFittingSession(MediumConnectionSession mediumConnectionSession, Sideable<Task<BatteryChargingState>> getBatteryChargingStateTasks, Action continuation)
        {
            // Sides left unassigned stay null, and a null side later tells the session update to
            // keep the stored value for that side.
            var batteryChargingState = new Sideable<BatteryChargingState>();
            var anySideRead = false;
            
            // Both sides are always visited. A side that was not requested has a null task and is
            // skipped, so it is not counted as read.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                try
                {
                    var getBatteryChargingStateTask = getBatteryChargingStateTasks.Value(side);
                    if (getBatteryChargingStateTask == null)
                    {
                        continue;
                    }
                    // Only OperationCanceledException is caught per side; any other exception from
                    // a side's task ends the loop and propagates to the caller without anything
                    // being queued.
                    await getBatteryChargingStateTask.ConfigureAwait(false);
                    batteryChargingState.Assign(side, getBatteryChargingStateTask.Result);
                    anySideRead = true;
                }
                catch (OperationCanceledException)
                {
                    this.Log().Debug($"Could not read battery is charging state of the {side} instrument.");
                }
            }
            
            // When no side produced a result, for example because both tasks were canceled or none
            // was requested, nothing is queued and the continuation is never called.
            if (!anySideRead)
            {
                return;
            }

            EnqueueUpdateBatteryChargingStateOnFittingSession(mediumConnectionSession, batteryChargingState, continuation);
        }

        private void EnqueueUpdateBatteryChargingStateOnFittingSession(MediumConnectionSession mediumConnectionSession, Sideable<BatteryChargingState> batteryChargingState, Action continuation)
        {
            // Serials are captured now so the queued action can detect that different instruments
            // were connected in the meantime.
            var instrumentSerialNumbers = Utils.GetSerials(mediumConnectionSession);
            actionQueue.QueueAction(
                mediumConnectionSession.FittingSessionId,
                () =>
                {
                    // Both checks must pass; otherwise the update is dropped with a debug log and
                    // the continuation is not invoked.
                    if (InstrumentSerialNumbersMatchWithCurrent(instrumentSerialNumbers, mediumConnectionSession) &&
                        mediumConnectionStorage.TryFindMediumConnectionForWrite(
                            mediumConnectionSession.FittingSessionId,
                            out var transaction))
                    {
                        this.Log().Debug("UpdateBatteryChargingStateAsync callback: saving session");
                        using (transaction)
                        {
                            // The state is written only when the stored session still refers to
                            // the same medium connection, but the transaction is committed and the
                            // continuation still runs in both cases.
                            if (transaction.Session.MediumConnectionId == mediumConnectionSession.MediumConnectionId)
                            {
                                UpdateMediumConnectionSessionDataForBatteryChargingState(transaction.Session, batteryChargingState);
                            }

                            transaction.Commit();
                        }

                        continuation?.Invoke();
                    }
                    else
                    {
                        this.Log().Debug("UpdateBatteryChargingStateAsync callback: session unavailable");
                    }
                },
                nameof(EnqueueUpdateBatteryChargingStateOnFittingSession));
        }
        
        private void UpdateMediumConnectionSessionDataForBatteryChargingState(MediumConnectionSession mediumConnectionSession, Sideable<BatteryChargingState> batteryChargingState)
        {
            // A null argument leaves the stored state untouched.
            if (batteryChargingState == null)
            {
                this.Log().Info("UpdateMediumConnectionSessionDataForBatteryChargingState: no battery charging state data available to update");
                return;
            }
            
            // This replaces the whole per-side state object. Sides that were not read keep their
            // stored state.
            var storedBatteryChargingState = mediumConnectionSession.BatteryChargingState;
            if (storedBatteryChargingState != null)
            {
                // Example: Left was read and Right's task was canceled, so Right is null here and
                // is filled from the stored Right value before the whole object replaces the
                // stored one.
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    if (batteryChargingState.Value(side) == null)
                    {
                        batteryChargingState.Assign(side, storedBatteryChargingState.Value(side));
                    }
                }
            }

            // The incoming Sideable, already changed by the gap filling above, becomes the stored
            // object itself.
            mediumConnectionSession.BatteryChargingState = batteryChargingState;
        }

        private bool InstrumentSerialNumbersMatchWithCurrent(Sideable<string> targetInstruments, MediumConnectionSession mediumConnectionSession)
        {
            var currentInstruments = Utils.GetSerials(mediumConnectionSession);

            // With no current serials the result is false; a null target compares as null on both
            // sides, so it matches only when both current serials are also null.
            if (currentInstruments != null)
            {
                return currentInstruments.Left == targetInstruments?.Left && currentInstruments.Right == targetInstruments?.Right;
            }
            
            return false;
        }

        /// <summary>
        /// Because of Contains, a side listed twice still gets one call, and an empty array yields
        /// null for both sides with no task started.
        /// </summary>
        private static Sideable<Task<TResult>> CreateSideableTaskFromTaskDelegate<TResult>(StrictSide[] sides, Func<StrictSide, Task<TResult>> taskDelegate)
        {
            return new Sideable<Task<TResult>>
            {
                Left = sides.Contains(StrictSide.Left) ? taskDelegate(StrictSide.Left) : null,
                Right = sides.Contains(StrictSide.Right) ? taskDelegate(StrictSide.Right) : null
            };
        }

        /// <summary>
        /// Counterpart of the overload above for tasks without a result; its Contains checks behave
        /// the same.
        /// </summary>
        private static Sideable<Task> CreateSideableTaskFromTaskDelegate(StrictSide[] sides, Func<StrictSide, Task> taskDelegate)
        {
            return new Sideable<Task>
            {
                Left = sides.Contains(StrictSide.Left) ? taskDelegate(StrictSide.Left) : null,
                Right = sides.Contains(StrictSide.Right) ? taskDelegate(StrictSide.Right) : null
            };
        }
        
        private static bool HasConnection(MediumConnectionSession mediumConnectionSession)
        {
            if (mediumConnectionSession == null)
            {
                return false;
            }

            // True when at least one side reports Connected, so a read is attempted even if only
            // one instrument is present.
            return mediumConnectionSession.ConnectionState.AsEnumerable().Any(e => e.ConnectionStatus == InstrumentConnectionStatus.Connected);
        }

        private bool IsFittingInTheChargerSupported(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            // The detected instrument and its HipcConfiguration may both be missing; either case
            // yields false through the == true comparison before the generation check against
            // version 7.0 is reached.
            var instrument = Utils.GetDetectedInstruments(mediumConnectionSession).Value(side);
            return instrument?.HipcConfiguration?.IsRechargeable() == true && Utils.IsGenerationOrLater(queryHipcModel, instrument.HipcConfiguration, new Version(7, 0));
        }

        private static bool IsInstrumentConnected(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            if (mediumConnectionSession == null)
            {
                return false;
            }

            // A null session, a null connection state or a null entry for the side all yield
            // false.
            return mediumConnectionSession.ConnectionState?.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.Connected;
        }
    }
}
