namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

/// <summary>
/// Class to hold token information, will hold an enum of type Token and string value as nessesary.
/// </summary>
internal class TokenInfo
{
    /// <summary>
    /// Tokens without text, such as operators, carry an empty Value, never null.
    /// </summary>
    internal TokenInfo(Token useToken) : this(useToken, string.Empty)
    {
    }

    internal TokenInfo(Token useToken, string useValue)
    {
        Token = useToken;
        Value = useValue;
    }

    internal Token Token { get; private set; }

    internal string Value { get; private set; }
}
