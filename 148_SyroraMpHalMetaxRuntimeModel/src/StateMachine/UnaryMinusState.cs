/*
 * Consumes a unary minus, then tries function, bracketed expression, value or bitwise-not, in that
 * order.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class UnaryMinusState : State
{
    public UnaryMinusState()
    {
        currentStateName = StateName.UnaryMinus;
        nextStates.Add(StateName.Function);
        nextStates.Add(StateName.ExprWb);
        nextStates.Add(StateName.Value);
        nextStates.Add(StateName.UnaryBitwiseNot);
    }
}
