/*
 * Pairs a token's literal text with the Token value it produces.
 */
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;

namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

internal struct TokenDefinition
{
    internal Token Token { get; set; }
    internal string StringValue { get; set; }

    public TokenDefinition(string stringValue, Token token)
    {
        StringValue = stringValue;
        Token = token;
    }
}
