/*
 * Terminal state that accepts any remaining tokens unchanged, so a parse path reaching it
 * succeeds.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class FinalState : State
{
    public FinalState()
    {
        currentStateName = StateName.Final;
    }

    public override StateParseResult Parse(Queue<TokenInfo> tokensQueue)
    {
        return new StateParseResult(true, tokensQueue);
    }
}
