/*
 * Consumes one constant or value token, then tries an operator or finishes.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class ValueState : State
{
    public ValueState()
    {
        currentStateName = StateName.Value;
        nextStates.Add(StateName.Operator);
        nextStates.Add(StateName.Final);
    }
}
