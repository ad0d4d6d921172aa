/*
 * Base for the parser states. Parse first checks and consumes this state's own token, then tries
 * each successor in list order and returns the first success. A state fails when its own check
 * fails or when no successor matches.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal abstract class State : IState
{
    protected readonly List<StateName> nextStates;
    protected StateName currentStateName;

    protected State()
    {
        nextStates = [];
    }

    public virtual StateParseResult Parse(Queue<TokenInfo> tokensQueue)
    {
        var parseResult = ValidateStateStructure(tokensQueue);
        if (!parseResult.ParseOk)
        {
            return parseResult;
        }
        foreach (var nextState in nextStates)
        {
            // Each attempt gets a fresh copy of the queue, so tokens consumed by a failed
            // successor do not leak into the next attempt.
            var parseResultOfCurrentState = LambdaExpressionBuilder.GetStateFromStateName(nextState).Parse(new Queue<TokenInfo>(parseResult.Output));
            if (parseResultOfCurrentState.ParseOk)
            {
                return parseResultOfCurrentState;
            }
        }
        return new StateParseResult(false, tokensQueue);
    }

    protected virtual StateParseResult ValidateStateStructure(Queue<TokenInfo> tokensQueue)
    {
        if (tokensQueue.Count == 0)
        {
            return new StateParseResult(false);
        }

        var token = tokensQueue.Peek();

        // Numeric constants are matched here rather than through the token lookup, so only the
        // value state accepts them.
        if (token.Token is Token.NumericConstant or Token.NumericHexConstant)
        {
            if (currentStateName is not StateName.Value)
            {
                return new StateParseResult(false);
            }
        }
        else if (LambdaExpressionBuilder.GetStateNameFromToken(token.Token) != currentStateName)
        {
            return new StateParseResult(false);
        }
        _ = tokensQueue.Dequeue();
        return new StateParseResult(true, tokensQueue);
    }
}
