/*
 * Declares a parser state that reads from a token queue and returns a parse result, and names the
 * states of that parser.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine
{
    internal interface IState
    {
        StateParseResult Parse(Queue<TokenInfo> tokensQueue);
    }

    internal enum StateName
    {
        UnaryMinus,
        UnaryBitwiseNot,
        Function,
        ExprWb,
        Value,
        Operator,
        Expression,
        Final
    }
}
