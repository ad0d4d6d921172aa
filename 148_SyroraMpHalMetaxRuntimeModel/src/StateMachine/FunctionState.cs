/*
 * Recognises a call to a named math function. The leading token decides between one and two
 * arguments, and each argument is parsed as a full expression. The brackets and the comma must
 * surround the arguments in order. After a successful call, the base Parse tries an operator
 * continuation, then the final state. Each helper consumes tokens from the queue it is given and
 * returns the queue left after the closing bracket.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class FunctionState : State
{
    public FunctionState()
    {
        currentStateName = StateName.Function;
        nextStates.Add(StateName.Operator);
        nextStates.Add(StateName.Final);
    }

    protected override StateParseResult ValidateStateStructure(Queue<TokenInfo> tokensQueue)
    {
        if (tokensQueue.Count == 0)
        {
            return new StateParseResult(false);
        }

        // Peeking before dequeuing leaves a non-function token in place, so the failing result
        // does not consume it.
        switch (tokensQueue.Peek().Token)
        {
            case Token.Log:
            case Token.Log10:
            case Token.Cos:
            case Token.Acos:
            case Token.Sin:
            case Token.Asin:
            case Token.Tan:
            case Token.Atan:
            case Token.Exp:
            case Token.Ln:
            case Token.Floor:
            case Token.Ceil:
            case Token.Round:
            case Token.Abs:
            case Token.Sqrt:
                _ = tokensQueue.Dequeue();
                return Validate1ArgFunctionStructure(tokensQueue);

            // Two-argument functions take the form name ( expr , expr ); for example, Max(1, 2)
            // needs the tokens Max, bracket start, 1, comma, 2, bracket end.
            case Token.Atan2:
            case Token.Pow:
            case Token.Max:
            case Token.Min:
                _ = tokensQueue.Dequeue();
                return Validate2ArgFunctionStructure(tokensQueue);

            default:
                return new StateParseResult(false);
        }
    }

    /// <summary>
    /// Accepts exactly one bracketed argument; empty brackets fail, because every expression
    /// alternative rejects an empty queue or a closing bracket.
    /// </summary>
    private static StateParseResult Validate1ArgFunctionStructure(Queue<TokenInfo> tokensQueue)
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
        tokensQueue = parseResult.Output;
        if (tokensQueue.Count == 0 || tokensQueue.Peek().Token is not Token.BracketEnd)
        {
            return new StateParseResult(false);
        }
        _ = tokensQueue.Dequeue();
        return new StateParseResult(true, tokensQueue);
    }

    private static StateParseResult Validate2ArgFunctionStructure(Queue<TokenInfo> tokensQueue)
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
        tokensQueue = parseResult.Output;
        // The first argument's parse must leave the comma at the front of its output, otherwise
        // the call is rejected.
        if (tokensQueue.Count == 0 || tokensQueue.Peek().Token is not Token.Comma)
        {
            return new StateParseResult(false);
        }
        tokensQueue.Dequeue();
        parseResult = new ExpressionState().Parse(tokensQueue);
        if (!parseResult.ParseOk)
        {
            return new StateParseResult(false);
        }
        tokensQueue = parseResult.Output;
        if (tokensQueue.Count == 0 || tokensQueue.Peek().Token is not Token.BracketEnd)
        {
            return new StateParseResult(false);
        }
        _ = tokensQueue.Dequeue();
        return new StateParseResult(true, tokensQueue);
    }
}
