/*
 * Parses a bracketed subexpression: it consumes an opening bracket, parses an inner expression,
 * and consumes the closing bracket, then the base Parse tries an operator or the final state.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class ExpressionWithBracketsState : State
{
    public ExpressionWithBracketsState()
    {
        currentStateName = StateName.ExprWb;
        nextStates.Add(StateName.Operator);
        nextStates.Add(StateName.Final);
    }

    protected override StateParseResult ValidateStateStructure(Queue<TokenInfo> tokensQueue)
    {
        if (tokensQueue.Count == 0 || tokensQueue.Peek().Token is not Token.BracketStart)
        {
            return new StateParseResult(false);
        }
        tokensQueue.Dequeue();
        var parseResult = new ExpressionState().Parse(tokensQueue);
        if (!parseResult.ParseOk)
        {
            return new StateParseResult(false);
        }
        // The inner parse hands back its own output queue, so the closing-bracket check must run
        // on that queue and not the original.
        tokensQueue = parseResult.Output;
        if (tokensQueue.Count == 0 || tokensQueue.Peek().Token is not Token.BracketEnd)
        {
            return new StateParseResult(false);
        }
        _ = tokensQueue.Dequeue();
        return new StateParseResult(true, tokensQueue);
    }
}
