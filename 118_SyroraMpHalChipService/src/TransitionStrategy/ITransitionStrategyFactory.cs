/*
 * Builds a transition strategy from the current state, target session type, instrument details,
 * connection and disconnect options, execution context, medium session and logger provider.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.ChipService.StateMachine;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    internal interface ITransitionStrategyFactory
    {
        ITransitionStrategy Create(State currentState, SessionType targetSession, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions, IExecutionContextGeneral chipController, IMediumSession mediumSession, ILoggerProvider loggerProvider);
    }
}
