using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
/// <summary>
/// Entry state of the grammar. It consumes no token itself, and succeeds on the first alternative
/// that parses.
/// </summary>
internal class ExpressionState : State
{
    public ExpressionState()
    {
        currentStateName = StateName.Expression;
        nextStates.Add(StateName.Value);
        nextStates.Add(StateName.Function);
        nextStates.Add(StateName.ExprWb);
        nextStates.Add(StateName.UnaryBitwiseNot);
        nextStates.Add(StateName.UnaryMinus);
    }

    /// <summary>
    /// The alternatives are tried in list order. Each attempt works on the same queue, and tokens
    /// dequeued by a failed alternative are restored.
    /// </summary>
    public override StateParseResult Parse(Queue<TokenInfo> tokensQueue)
    {
        var parseResult = new StateParseResult(false);
        foreach (var nextState in nextStates)
        {
            var snapshot = new Queue<TokenInfo>(tokensQueue);
            parseResult = LambdaExpressionBuilder.GetStateFromStateName(nextState).Parse(tokensQueue);
            if (parseResult.ParseOk)
            {
                break;
            }
            tokensQueue.Clear();
            foreach (var token in snapshot)
            {
                tokensQueue.Enqueue(token);
            }
        }
        return parseResult;
    }
}
