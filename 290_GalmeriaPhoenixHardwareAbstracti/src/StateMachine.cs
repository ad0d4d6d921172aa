/*
 * Moves a device connection between the NotConnected, Connected, Measurement and Error states.
 * Each state is a single object built in the constructor and reused on every visit. GoToState
 * allows only the pairs listed in statesConnections; it calls LeaveState on the old state, swaps
 * CurrentState and then calls EnterState with the new and previous types. The machine is itself
 * the context given to every state, so all states share its accessor, logging, selection cache,
 * measurement session and callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gallavia.FittingSystem;
using Gallavia.Speechmap;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class StateMachine : IStateMachine, IStateContext, ILoggable
    {
        /// <summary>
        /// Holds one State instance per StateType, so whatever a state stores survives leaving it
        /// and coming back.
        /// </summary>
        private readonly Dictionary<StateType, State> states = new Dictionary<StateType, State>();
        /// <summary>
        /// Holds the allowed (from, to) pairs; any pair not listed, including a move from a state
        /// to itself, is refused.
        /// </summary>
        private readonly List<Tuple<StateType, StateType>> statesConnections;
        public MeasurementSession MeasurementSession { get; } = new MeasurementSession();
        /// <summary>
        /// Stays null until IntializeCurrentSelection runs, so SelectionCache returns null before
        /// then.
        /// </summary>
        private SelectionCache currentSelectionCache;
        public State CurrentState { get; set; }
        public ISelmeMexAccessor Accessor { get; }
        public SelectionCache SelectionCache => currentSelectionCache;
        public SetupConfiguration SetupConfiguration { get; set; }
        public IMeasurementPreviewCollector MeasurementPreview { get; set; }
        public Action<ExecutionResult> DeviceErrorOccurred { get; set; }
        public Action<ExecutionResult, MeasurementOutput[]> TargetCalculated { get; set; }
        public Action<ExecutionResult, MeasurementOutput[]> AudiometricDataCalculated { get; set; }
        public List<IMaxTMSPL> AvailableDeviceMaxSPLs { get; set; }
        public ILogging Logging { get; set; }

        /// <summary>
        /// Logging is optional and may be null.
        /// </summary>
        internal StateMachine(ISelmeMexAccessor accessor, ILogging logging = null)
        {
            Logging = logging;
            Accessor = accessor;
            NotConnectedState notConnectedState = new NotConnectedState(this);
            this.states.Add(StateType.NotConnected, notConnectedState);
            // The machine starts in NotConnected without calling EnterState, so that state's entry
            // logic does not run for this first state.
            this.CurrentState = notConnectedState;
            this.states.Add(StateType.Connected, new ConnectedState(this));
            this.states.Add(StateType.Measurement, new MeasurementState(this));
            this.states.Add(StateType.Error, new ErrorState(this));
            // Error can be reached from every other state and can return to any of them, while
            // Measurement is reachable only from Connected or Error; Measurement has no direct
            // edge to NotConnected.
            this.statesConnections = new List<Tuple<StateType, StateType>>()
            {
                new Tuple<StateType, StateType>(StateType.NotConnected, StateType.Connected),
                new Tuple<StateType, StateType>(StateType.Connected, StateType.NotConnected),

                new Tuple<StateType, StateType>(StateType.NotConnected, StateType.Error),
                new Tuple<StateType, StateType>(StateType.Error, StateType.NotConnected),

                new Tuple<StateType, StateType>(StateType.Connected, StateType.Measurement),
                new Tuple<StateType, StateType>(StateType.Measurement, StateType.Connected),

                new Tuple<StateType, StateType>(StateType.Connected, StateType.Error),
                new Tuple<StateType, StateType>(StateType.Measurement, StateType.Error),

                new Tuple<StateType, StateType>(StateType.Error, StateType.Connected),
                new Tuple<StateType, StateType>(StateType.Error, StateType.Measurement)
            };
        }

        /// <summary>
        /// Runs only once: a later call logs a message and keeps the existing cache, so any changes
        /// made to it are preserved.
        /// </summary>
        public void IntializeCurrentSelection()
        {
            if (currentSelectionCache != null)
            {
                this.Log().Info("Current selection is already initialized");
                return;
            }

            // If Modes is null or empty, the cache starts with a null Mode.
            var firstMode = this.Accessor.Modes?.FirstOrDefault();
            this.currentSelectionCache = new SelectionCache
            {
                RECDSource = RECDSource.MeasuredWithVenting,
                ShowCalibratedSpeechOnly = false,
                Mode = firstMode
            };
        }

        public void GoToState(StateType newState)
        {
            // Collects the edges leaving the current state; for example, from Measurement they
            // lead to Connected and Error, so a request for NotConnected is logged and ignored
            // without throwing.
            var transitions = this.statesConnections.Where(x => x.Item1 == this.CurrentState.StateType).ToArray();
            bool isTransitionPossible = transitions.Any(x => x.Item2 == newState);
            if (!isTransitionPossible)
            {
                this.Log().Warn($"Cannot move from {CurrentState.StateType} to {newState}");
                return;
            }

            this.Log().Info(FormattableString.Invariant($"Changing state. Previous = {this.CurrentState.StateType}, New = {newState}"));

            // The previous type is captured before the swap so that EnterState can learn which
            // state it came from. LeaveState receives the type being left, not the destination.
            var preState = this.CurrentState.StateType;
            this.CurrentState.LeaveState(preState);
            this.CurrentState = this.states[newState];
            this.CurrentState.EnterState(newState, preState);
        }

        /// <summary>
        /// Stores the result on the shared ErrorState instance and does not change the current
        /// state.
        /// </summary>
        public void UpdateErrorData(ExecutionResult result)
        {
            // If another type is registered under Error, the match fails, a warning is logged and
            // the result is dropped.
            if (this.states[StateType.Error] is not ErrorState errorState)
            {
                this.Log().Warn($"Under {StateType.Error} should be {nameof(ErrorState)}");
                return;
            }
            errorState.LastErrorInfo = result;
        }
    }
}
