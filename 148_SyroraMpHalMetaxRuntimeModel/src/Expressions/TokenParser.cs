/*
 * Splits a formula into tokens, one per NextToken call, moving the TextExpression past whatever it
 * reads. The checks run in a fixed order: end of text, hex number, decimal number, name, operator,
 * and finally a one-character Error token. Names are looked up in the function table, then the
 * constant table, and any other name becomes a Variable token.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

/// <summary>
/// Reads the next token of a formula from a <see cref="TextExpression"/>: operators (longest match
/// first), numbers (decimal, or hex with a 0x prefix), function and constant names, and any other
/// name as the formula's input variable. Text it cannot read gives <see cref="Token.Error"/>.
/// </summary>
internal class TokenParser
{
    /// <summary>
    /// Order matters because the first prefix match wins: "&gt;&gt;&gt;" must come before
    /// "&gt;&gt;", or "a &gt;&gt;&gt; 2" would read "&gt;&gt;" and then fail on "&gt;". There is no
    /// single "&lt;" or "&gt;" entry, so a lone one gives an Error token.
    /// </summary>
    private static readonly TokenDefinition[] Operators =
    {
        new TokenDefinition(">>>", Token.UnsignedRightShift),
        new TokenDefinition("<<", Token.LeftShift),
        new TokenDefinition(">>", Token.RightShift),
        new TokenDefinition("(", Token.BracketStart),
        new TokenDefinition(")", Token.BracketEnd),
        new TokenDefinition("+", Token.Add),
        new TokenDefinition("-", Token.Subtract),
        new TokenDefinition("*", Token.Multiply),
        new TokenDefinition("/", Token.Divide),
        new TokenDefinition("%", Token.Modulus),
        new TokenDefinition("~", Token.BitwiseNot),
        new TokenDefinition("|", Token.BitwiseOr),
        new TokenDefinition("&", Token.BitwiseAnd),
        new TokenDefinition("^", Token.BitwiseXor),
        new TokenDefinition(",", Token.Comma),
    };

    /// <summary>
    /// Function names match ignoring case, so "SIN" and "sin" both give Token.Sin.
    /// </summary>
    private static readonly Dictionary<string, Token> Functions = new(StringComparer.OrdinalIgnoreCase)
    {
        { "log", Token.Log }, { "log10", Token.Log10 }, { "cos", Token.Cos }, { "acos", Token.Acos },
        { "sin", Token.Sin }, { "asin", Token.Asin }, { "tan", Token.Tan }, { "atan", Token.Atan },
        { "atan2", Token.Atan2 }, { "exp", Token.Exp }, { "ln", Token.Ln }, { "pow", Token.Pow },
        { "floor", Token.Floor }, { "ceil", Token.Ceil }, { "round", Token.Round }, { "abs", Token.Abs },
        { "max", Token.Max }, { "min", Token.Min }, { "sqrt", Token.Sqrt },
    };

    /// <summary>
    /// Constant names match case-sensitively, so "pi" is not found and becomes a Variable.
    /// </summary>
    private static readonly Dictionary<string, Token> Constants = new(StringComparer.Ordinal)
    {
        { "E", Token.E }, { "PI", Token.Pi }, { "Pi", Token.Pi }, { "LN10", Token.LN10 }, { "LN2", Token.LN2 },
        { "LOG2E", Token.LOG2E }, { "LOG10E", Token.LOG10E }, { "SQRT1_2", Token.SQRT1_2 }, { "SQRT2", Token.SQRT2 },
    };

    internal TokenInfo NextToken(TextExpression text)
    {
        // End of text gives Final, so callers can loop until they see it.
        if (!text.MoreChars())
        {
            return new TokenInfo(Token.Final);
        }

        char c = text.PeekChar();
        // Checked before decimal numbers so that "0x1F" is not read as 0 followed by a name.
        // "0x1F" gives a hex token with value "1F", and a bare "0x" gives one with an empty value.
        if (c == '0' && (text.PeekChar(1) == 'x' || text.PeekChar(1) == 'X'))
        {
            text.AdvanceChar(2);
            return new TokenInfo(Token.NumericHexConstant, ReadWhile(text, Uri.IsHexDigit));
        }

        // A leading dot counts only when a digit follows, so ".5" is a number while a lone "."
        // falls through to the operators and gives Error.
        if (char.IsDigit(c) || (c == '.' && char.IsDigit(text.PeekChar(1))))
        {
            return new TokenInfo(Token.NumericConstant, ReadNumber(text));
        }

        if (char.IsLetter(c) || c == '_')
        {
            // Dots belong to names, so "a.b" is one Variable token.
            string name = ReadWhile(text, ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.');
            // Only the exact-case prefix "Math." is stripped: "Math.sin" becomes "sin", but
            // "math.sin" stays whole and becomes a Variable.
            if (name.StartsWith("Math.", StringComparison.Ordinal))
            {
                name = name.Substring("Math.".Length);
            }

            if (Functions.TryGetValue(name, out Token function))
            {
                return new TokenInfo(function, name);
            }

            if (Constants.TryGetValue(name, out Token constant))
            {
                return new TokenInfo(constant, name);
            }

            return new TokenInfo(Token.Variable, name);
        }

        foreach (var definition in Operators)
        {
            if (text.StartsWith(definition.StringValue, StringComparison.Ordinal))
            {
                text.AdvanceChar(definition.StringValue.Length);
                return new TokenInfo(definition.Token);
            }
        }

        // The offending character is not consumed, so calling NextToken again returns the same
        // Error.
        return new TokenInfo(Token.Error, c.ToString());
    }

    private static string ReadNumber(TextExpression text)
    {
        // Accepts any run of digits and dots, so "1.2.3" comes back as one string unchecked.
        var number = ReadWhile(text, ch => char.IsDigit(ch) || ch == '.');
        char e = text.PeekChar();
        if (e == 'e' || e == 'E')
        {
            // The exponent is taken only when a digit follows the optional sign: "1.5e-3" gives
            // "1.5e-3", while in "2e" or "2e+" the e is left for the next token.
            int signLength = text.PeekChar(1) == '+' || text.PeekChar(1) == '-' ? 1 : 0;
            if (char.IsDigit(text.PeekChar(1 + signLength)))
            {
                number += e.ToString() + (signLength == 1 ? text.PeekChar(1).ToString() : string.Empty);
                text.AdvanceChar(1 + signLength);
                number += ReadWhile(text, char.IsDigit);
            }
        }

        return number;
    }

    /// <summary>
    /// Stops at the end of text or at the first rejected character, consuming only accepted
    /// characters; if the first character is rejected it returns an empty string.
    /// </summary>
    private static string ReadWhile(TextExpression text, Func<char, bool> accept)
    {
        var chars = new System.Text.StringBuilder();
        while (text.MoreChars() && accept(text.PeekChar()))
        {
            chars.Append(text.PeekChar());
            text.AdvanceChar();
        }

        return chars.ToString();
    }
}
