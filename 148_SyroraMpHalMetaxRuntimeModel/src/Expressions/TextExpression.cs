/*
 * Read cursor over expression text for the tokenizer. It peeks characters ahead of Position
 * without moving it and returns char.MaxValue past the end as a sentinel. It also advances
 * Position by one or more characters and tests whether a string occurs exactly at Position.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

internal class TextExpression
{
    private readonly string expression;

    public int Position { get; private set; }

    public TextExpression(string expression)
    {
        ArgumentNullException.ThrowIfNull(expression, nameof(expression));

        this.expression = expression;
    }

    public char PeekChar()
    {
        return PeekChar(0);
    }

    public char PeekChar(int delta)
    {
        // For example, on "ab" at Position 1, PeekChar(1) returns char.MaxValue instead of
        // throwing.
        return Position + delta < expression.Length ? expression[Position + delta] : char.MaxValue;
    }

    public void AdvanceChar()
    {
        Position++;
    }

    public void AdvanceChar(int count)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(count, nameof(count));
        // Position may move past the end, after which MoreChars returns false.
        Position += count;
    }

    public bool MoreChars()
    {
        return Position < expression.Length;
    }

    internal bool StartsWith(string value, StringComparison stringComparison)
    {
        // IndexOf searches the rest of the text, so the match counts only if it is found exactly
        // at Position.
        return expression.IndexOf(value, Position, stringComparison) == Position;
    }

    public override string ToString()
    {
        return expression;
    }
}
