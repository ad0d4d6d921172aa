/*
 * Consumes one bitwise-not token, then tries function, bracketed expression, value, bitwise-not
 * and unary minus, in that order.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class UnaryBitwiseNotState : State
{
    public UnaryBitwiseNotState()
    {
        currentStateName = StateName.UnaryBitwiseNot;
        nextStates.Add(StateName.Function);
        nextStates.Add(StateName.ExprWb);
        nextStates.Add(StateName.Value);
        nextStates.Add(StateName.UnaryBitwiseNot);
        nextStates.Add(StateName.UnaryMinus);
    }
}
