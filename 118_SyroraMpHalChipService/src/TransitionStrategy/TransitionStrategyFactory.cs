/*
 * Picks the strategy that moves a chip service from its current state to a requested session type.
 * Create dispatches on the runtime type of the current state. Each per-state helper then switches
 * on the pair of target session and the instrument's IsWfuInstrument flag: Wfu instruments get
 * Sopi strategies, and others get Aurora strategies, which take no ConnectionOptions. Device
 * update strategies may be wrapped in DfuDisableStreamingTransitionDecorator. Every combination
 * that is not listed throws NotSupportedException.
 */
using System;
using System.Runtime.CompilerServices;
using Syrora.MpHal.ChipService.StateMachine;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    internal class TransitionStrategyFactory : ITransitionStrategyFactory
    {
        /// <summary>
        /// Handed to every strategy created, so one verifier instance serves all transitions from
        /// this factory.
        /// </summary>
        private readonly IPricePointVerification pricePointVerification;

        public TransitionStrategyFactory(IPricePointVerification pricePointVerification)
        {
            this.pricePointVerification = pricePointVerification;
        }

        /// <summary>
        /// Builds a new strategy on each call, with nothing cached, and the caller runs it through
        /// TransitionAsync. The chip controller argument becomes the strategy's execution context.
        /// </summary>
        public ITransitionStrategy Create(State currentState, SessionType targetSession, InstrumentDetails instrumentDetails,
            ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions, IExecutionContextGeneral chipController,
            IMediumSession mediumSession, LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Type patterns match on the runtime state class. A state of any other class falls
            // through to the throw below, which names that class in its message.
            switch (currentState)
            {
                case UninitializedState _:
                    // Uninitialized is the only state from which a Dfi session can be entered.
                    return CreateTransitionFromUninitializedState(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
                case ExclusiveState _:
                    return CreateTransitionFromExclusiveState(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
                case InteractiveState _:
                    return CreateTransitionFromInteractiveState(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
                case DeviceUpdateState _:
                    return CreateTransitionFromDeviceUpdateState(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
                case DfiState _:
                    // This helper gets no ConnectionOptions because the only strategy it builds
                    // does not take them.
                    return CreateTransitionFromDfiState(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, loggerProvider);
            }

            throw new NotSupportedException(FormattableString.Invariant($"Transition from state {currentState.GetType().Name} is not supported"));
        }

        private ITransitionStrategy CreateTransitionFromUninitializedState(
            SessionType targetSession,
            InstrumentDetails instrumentDetails,
            ConnectionOptions connectionOptions,
            DisconnectOptions disconnectOptions,
            IExecutionContextGeneral chipController,
            IMediumSession mediumSession,
            LoggingInterface.ILoggerProvider loggerProvider)
        {
            // instrumentDetails must not be null here, since its Wfu flag forms part of the switch
            // key. For example, Interactive on a Wfu instrument gives (Interactive, true) and
            // selects the Sopi strategy.
            switch ((targetSession, instrumentDetails.IsWfuInstrument))
            {
                // Dfi is chosen whatever the Wfu flag is, and this strategy still receives
                // ConnectionOptions.
                case (SessionType.Dfi, _):
                    return new UninitializedToDfiTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                // Interactive and CoreInteractive share a strategy, and the requested type is
                // passed on as its SessionType.
                case (SessionType.Interactive, true):
                case (SessionType.CoreInteractive, true):
                    return new UninitializedToInteractiveTransitionSopi(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Interactive, false):
                case (SessionType.CoreInteractive, false):
                    return new UninitializedToInteractiveTransitionAurora(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                // This is one of the two subclasses that may also switch to high-speed programming
                // mode when ConnectionOptions requests it.
                case (SessionType.Exclusive, true):
                    return new UninitializedToExclusiveTransitionSopi(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                // The Aurora constructor takes no ConnectionOptions, so any options supplied for
                // this call are dropped.
                case (SessionType.Exclusive, false):
                    return new UninitializedToExclusiveTransitionAurora(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                // Device update exists only for Wfu instruments, as from the interactive and
                // exclusive states.
                case (SessionType.DeviceUpdate, true):
                    return CreateUninitializedToDeviceUpdateTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
            }

            // Reached for Uninitialized or any other target without a case, and for DeviceUpdate
            // on a non-Wfu instrument.
            throw new NotSupportedException(FormattableString.Invariant($"Transition from state Uninitialized is not supported for target session: {targetSession}"));
        }

        private ITransitionStrategy CreateTransitionFromExclusiveState(
            SessionType targetSession,
            InstrumentDetails instrumentDetails,
            ConnectionOptions connectionOptions,
            DisconnectOptions disconnectOptions,
            IExecutionContextGeneral chipController,
            IMediumSession mediumSession,
            LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Uses the same key as from Uninitialized, but neither Dfi nor CoreInteractive is
            // accepted as a target from Exclusive.
            switch ((targetSession, instrumentDetails.IsWfuInstrument))
            {
                // Leaving Exclusive for Uninitialized or Interactive splits on the Wfu flag into
                // Sopi and Aurora strategies.
                case (SessionType.Uninitialized, true):
                    return new ExclusiveToUninitializedTransitionSopi(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Uninitialized, false):
                    return new ExclusiveToUninitializedTransitionAurora(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Interactive, true):
                    return new ExclusiveToInteractiveTransitionSopi(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Interactive, false):
                    return new ExclusiveToInteractiveTransitionAurora(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                // Goes through a helper so the strategy may be wrapped. A non-Wfu instrument has
                // no case here and reaches the throw.
                case (SessionType.DeviceUpdate, true):
                    return CreateExclusiveToDeviceUpdateTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
            }

            // A request for Exclusive while already Exclusive lands here too, like every pairing
            // without a case.
            throw new NotSupportedException(FormattableString.Invariant($"Transition from state Exclusive is not supported for target session: {targetSession}"));
        }

        private ITransitionStrategy CreateTransitionFromInteractiveState(
            SessionType targetSession,
            InstrumentDetails instrumentDetails,
            ConnectionOptions connectionOptions,
            DisconnectOptions disconnectOptions,
            IExecutionContextGeneral chipController,
            IMediumSession mediumSession,
            LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Mirrors the Exclusive table with Exclusive as the target in place of Interactive.
            // CoreInteractive and Dfi are again not accepted.
            switch ((targetSession, instrumentDetails.IsWfuInstrument))
            {
                case (SessionType.Exclusive, true):
                    return new InteractiveToExclusiveTransitionSopi(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Exclusive, false):
                    return new InteractiveToExclusiveTransitionAurora(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Uninitialized, true):
                    // The Sopi variant closes the open session before the shared cleanup, while
                    // the Aurora variant below only runs the cleanup.
                    return new InteractiveToUninitializedTransitionSopi(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Uninitialized, false):
                    return new InteractiveToUninitializedTransitionAurora(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.DeviceUpdate, true):
                    // Routed through the wrapping helper, like the device update case from
                    // Exclusive.
                    return CreateInteractiveToDeviceUpdateTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, loggerProvider);
            }

            throw new NotSupportedException(FormattableString.Invariant($"Transition from state Interactive is not supported for target session: {targetSession}"));
        }

        private ITransitionStrategy CreateTransitionFromDeviceUpdateState(SessionType targetSession, InstrumentDetails instrumentDetails,
            ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions, IExecutionContextGeneral chipController,
            IMediumSession mediumSession, LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Only Wfu instruments can leave DeviceUpdate, matching the fact that this factory
            // builds DeviceUpdate targets only for them. The same target on a non-Wfu instrument
            // throws.
            switch ((targetSession, instrumentDetails.IsWfuInstrument))
            {
                case (SessionType.Interactive, true):
                    return new DeviceUpdateToInteractiveTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
                case (SessionType.Uninitialized, true):
                    // This is the subclass that TransitionSopiStrategy checks for when leaving
                    // high-speed mode, where it reopens an update session.
                    return new DeviceUpdateToUninitializedTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
            }

            throw new NotSupportedException(FormattableString.Invariant($"Transition from state DeviceUpdate is not supported for target session: {targetSession}"));
        }

        private ITransitionStrategy CreateTransitionFromDfiState(
            SessionType targetSession,
            InstrumentDetails instrumentDetails,
            DisconnectOptions disconnectOptions,
            IExecutionContextGeneral chipController,
            IMediumSession mediumSession,
            LoggingInterface.ILoggerProvider loggerProvider)
        {
            // There is no Wfu check and no ConnectionOptions: Dfi can be left only for
            // Uninitialized, for any instrument.
            if (targetSession == SessionType.Uninitialized)
            {
                return new DfiToUninitializedTransition(targetSession, instrumentDetails, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
            }

            throw new NotSupportedException(FormattableString.Invariant($"Transition from state Dfi is not supported for target session: {targetSession}"));
        }

        /// <summary>
        /// The three device update helpers apply the same wrapping rule and differ only in the
        /// inner strategy they build.
        /// </summary>
        private ITransitionStrategy CreateExclusiveToDeviceUpdateTransition(
            SessionType targetSession, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions,
            IExecutionContextGeneral chipController, IMediumSession mediumSession, LoggingInterface.ILoggerProvider loggerProvider)
        {
            var exclusiveToDeviceUpdateTransition = new ExclusiveToDeviceUpdateTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);
            // The strategy is wrapped only when the medium connection string contains ios in any
            // letter case and the Hiid interface version is at most 3.4. Versions 3.4 and 3.3 are
            // wrapped, while 3.4.1 and 3.5 are not. Missing session data or a missing string makes
            // null >= 0 false, so the plain strategy is returned. The version is read only after
            // the string matches.
            return mediumSession.SessionData?.MediumConnectionString?.IndexOf("ios", StringComparison.OrdinalIgnoreCase) >= 0 && instrumentDetails.GetHiidInterfaceVersion() <= new Version(3, 4)
                ? new DfuDisableStreamingTransitionDecorator(exclusiveToDeviceUpdateTransition, targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider)
                : exclusiveToDeviceUpdateTransition;
        }

        private ITransitionStrategy CreateUninitializedToDeviceUpdateTransition(
            SessionType targetSession, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions,
            IExecutionContextGeneral chipController, IMediumSession mediumSession, LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Built before the check, since the decorator takes this inner strategy as its first
            // argument along with the same remaining arguments.
            var uninitializedToDeviceUpdateTransition = new UninitializedToDeviceUpdateTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);

            // Applies the same wrapping rule as the exclusive helper above.
            return mediumSession.SessionData?.MediumConnectionString?.IndexOf("ios", StringComparison.OrdinalIgnoreCase) >= 0 && instrumentDetails.GetHiidInterfaceVersion() <= new Version(3, 4)
                ? new DfuDisableStreamingTransitionDecorator(uninitializedToDeviceUpdateTransition, targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider)
                : uninitializedToDeviceUpdateTransition;
        }

        private ITransitionStrategy CreateInteractiveToDeviceUpdateTransition(SessionType targetSession, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions,
            DisconnectOptions disconnectOptions, IExecutionContextGeneral chipController,
            IMediumSession mediumSession, LoggingInterface.ILoggerProvider loggerProvider)
        {
            // Built unconditionally. The check below decides whether the decorator or this
            // instance is returned.
            var interactiveToDeviceUpdateTransition = new InteractiveToDeviceUpdateTransition(targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider);

            // When the check fails, the unwrapped strategy is returned as is.
            return mediumSession.SessionData?.MediumConnectionString?.IndexOf("ios", StringComparison.OrdinalIgnoreCase) >= 0 && instrumentDetails.GetHiidInterfaceVersion() <= new Version(3, 4)
                ? new DfuDisableStreamingTransitionDecorator(interactiveToDeviceUpdateTransition, targetSession, instrumentDetails, connectionOptions, disconnectOptions, chipController, mediumSession, pricePointVerification, loggerProvider)
                : interactiveToDeviceUpdateTransition;
        }
    }
}
