/*
 * Consumes one operator token, then requires a following full expression.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class OperatorState : State
{
    public OperatorState()
    {
        currentStateName = StateName.Operator;
        nextStates.Add(StateName.Expression);
    }
}
