/*
 * Lets a state report an error, switch to another ChipControllerState, or uninitialize.
 */
namespace Syrora.MpHal.ChipService.StateMachine
{
    internal interface IStateChange : IUninitializeController
    {
        void ErrorOccurred();
        void ChangeState(ChipControllerState nextState);
    }
}
