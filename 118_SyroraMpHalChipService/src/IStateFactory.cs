/*
 * Declares building the State object for a requested ChipControllerState. The factory passes the
 * new state everything it works with: the chip channel, the event factory provider, the
 * communication queue, the state-change callback and the medium session.
 */
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService
{
    internal interface IStateFactory
    {
        State CreateState(ChipControllerState nextState, AuroraChipControllerState auroraChipControllerState, IChipChannel chipChannel, IHICommandEventFactoryProvider hiCommandEventFactoryProvider, ICommunicationQueue communicationQueue, IStateChange stateChange, IMediumSession mediumSession);
    }
}
