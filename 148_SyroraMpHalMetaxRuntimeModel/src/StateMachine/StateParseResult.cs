/*
 * Pairs a success flag with the token queue left after parsing; the one-argument constructor
 * supplies an empty queue, so Output is not null on that path.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Expressions;

namespace Syrora.MpHal.MetaxRuntimeModel.StateMachine;
internal class StateParseResult
{
    private readonly bool parseOK;
    private readonly Queue<TokenInfo> output;
    public bool ParseOk
    {
        get { return parseOK; }
    }
    public Queue<TokenInfo> Output
    {
        get { return output; }
    }
    public StateParseResult(bool parseOk)
    {
        output = new Queue<TokenInfo>();
        parseOK = parseOk;
    }

    public StateParseResult(bool parseOk, Queue<TokenInfo> output)
    {
        this.output = output;
        parseOK = parseOk;
    }
}
