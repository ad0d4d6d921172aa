/*
 * Turns infix expression text into an Expression<ExpressionMethod> lambda. The text has its spaces
 * removed and is cut into a queue of tokens, with a minus turned into a unary minus when nothing
 * can stand to its left. The queue is optionally checked by the ExpressionState state machine. It
 * is then reordered by operator precedence and brackets into postfix order: operands are appended
 * as they arrive and operators when popped from a stack. An ExpressionCreator builds the lambda
 * from that postfix stream. The two state helpers at the end map tokens and state names to the
 * state objects that validation uses.
 */
using System.Globalization;
using System.Linq.Expressions;
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;
using Syrora.MpHal.MetaxRuntimeModel.StateMachine;

namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

public static class LambdaExpressionBuilder
{
    /// <summary>
    /// Create a Lambda expression based on the given expressionValue
    /// </summary>
    /// <param name="expressionValue">Textual representation of an Lambda expression</param>
    /// <returns><see cref="Expression{T}"/></returns>
    /// <exception cref="ParserException">If expressionValue was a malformed</exception>
    public static Expression<ExpressionMethod> CreateLambdaExpression(string expressionValue)
    {
        // Validation is on by default, so malformed text raises ParserException before any
        // conversion.
        return CreateLambdaExpression(expressionValue, checkExpression: true);
    }

    public static Expression<ExpressionMethod> CreateLambdaExpression(string expressionValue, bool checkExpression)
    {
        var tokensQueue = GetTokensQueueFromExpressionString(expressionValue);
        // With checkExpression false, only the tokenizer's Error token and unlisted tokens during
        // conversion raise ParserException in this class.
        if (checkExpression && !IsTokensQueueACorrectExpression(tokensQueue))
        {
            throw new ParserException("Expression is not valid.");
        }

        var expressionCreator = new ExpressionCreator();
        ConvertTokenQueueToLambdaExpression(expressionCreator, tokensQueue);

        return expressionCreator.GetCreatedExpression();
    }

    /// <summary>
    /// From an expression such as for instance: A+B*C, as textual string
    /// a Queue containing Tokens of the expression is created
    /// </summary>
    /// <param name="expression"></param>
    /// <returns>Queue&lt;Token&gt; containg the tokens of the expression</returns>
    /// <exception cref="ParserException">Malformed Expression</exception>
    private static Queue<TokenInfo> GetTokensQueueFromExpressionString(string expression)
    {
        // Final marks the start of the text, so a leading minus such as in "-3*2" is queued as
        // UnaryMinus.
        var previousToken = Token.Final;
        var tokensQueue = new Queue<TokenInfo>();
        // Only ordinary spaces are removed, and this happens before tokenizing, so "2 * x" and
        // "2*x" give the same tokens.
        expression = expression.Replace(" ", string.Empty);
        var textExpress = new TextExpression(expression);

        var tokenParser = new TokenParser();
        while (textExpress.MoreChars())
        {
            var tokenInfo = tokenParser.NextToken(textExpress);
            switch (tokenInfo.Token)
            {
                case Token.Error:
                    // The reported position is where the text cursor stands after the failed
                    // token.
                    throw new ParserException($"Parser error at position: {textExpress.Position} exp: {textExpress}");

                case Token.Subtract:
                    // A minus after an operator, an opening bracket, a bitwise not, a comma or the
                    // start is unary. For example, "2*-x" queues Multiply then UnaryMinus, while
                    // "x-1" keeps a binary Subtract.
                    switch (previousToken)
                    {
                        case Token.BracketStart:
                        case Token.Add:
                        case Token.Subtract:
                        case Token.Multiply:
                        case Token.Divide:
                        case Token.Modulus:
                        case Token.BitwiseNot:
                        case Token.Comma:
                        case Token.Final:
                            tokensQueue.Enqueue(new TokenInfo(Token.UnaryMinus));
                            break;
                        default:
                            tokensQueue.Enqueue(tokenInfo);
                            break;
                    }

                    break;

                case Token.UnaryMinus:
                case Token.BitwiseNot:
                    tokensQueue.Enqueue(tokenInfo);
                    break;

                default:
                    tokensQueue.Enqueue(tokenInfo);
                    break;
            }

            // The raw token is recorded, so for "--x" the second minus also sees Subtract before
            // it and becomes unary.
            previousToken = tokenInfo.Token;
        }

        return tokensQueue;
    }

    /// <summary>
    /// From a Queue containing tokens representing an expression, the queue is checked in regards
    /// to syntactically correct expression 
    /// </summary>
    /// <param name="tokensQueue"></param>
    /// <returns></returns>
    private static bool IsTokensQueueACorrectExpression(Queue<TokenInfo> tokensQueue)
    {
        var expressionState = new ExpressionState();
        // The state machine consumes a copy, so the original queue stays intact for conversion.
        // The text is valid only if parsing succeeds and leaves Output empty.
        var parseResult = expressionState.Parse(new Queue<TokenInfo>(tokensQueue));
        return parseResult.ParseOk && parseResult.Output.Count == 0;
    }

    /// <summary>
    /// Convert a (Queue) expression to a Lambda expression
    /// </summary>
    /// <param name="expressionCreator">Destinations of the conversion</param>
    /// <param name="tokenQueue">Expression (as queue) to convert</param>
    /// <exception cref="ParserException"></exception>
    private static void ConvertTokenQueueToLambdaExpression(ExpressionCreator expressionCreator, Queue<TokenInfo> tokenQueue)
    {
        // Holds pending operators, functions and opening brackets.
        var opensStack = new Stack<Token>();
        foreach (var varToken in tokenQueue)
        {
            switch (varToken.Token)
            {
                case Token.NumericConstant:
                    // Numeric constants are parsed with the invariant culture, so the decimal
                    // separator is always a dot.
                    expressionCreator.Append(double.Parse(varToken.Value, CultureInfo.InvariantCulture));
                    break;
                case Token.NumericHexConstant:
                    // AllowHexSpecifier accepts bare hex digits only. For example, FF gives 255,
                    // and eight digits with the top bit set, such as FFFFFFFF, give a negative int
                    // (-1).
                    expressionCreator.Append((double)int.Parse(varToken.Value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
                    break;

                case Token.Variable:
                    expressionCreator.Append(Token.Variable);
                    break;

                case Token.E:
                case Token.Pi:
                case Token.LN10:
                case Token.LN2:
                case Token.LOG2E:
                case Token.LOG10E:
                case Token.SQRT1_2:
                case Token.SQRT2:
                    expressionCreator.Append(varToken.Token);
                    break;

                case Token.BracketStart:
                case Token.Log:
                case Token.Log10:
                case Token.Cos:
                case Token.Acos:
                case Token.Sin:
                case Token.Asin:
                case Token.Tan:
                case Token.Atan:
                case Token.Atan2:
                case Token.Exp:
                case Token.Ln:
                case Token.Pow:
                case Token.Floor:
                case Token.Ceil:
                case Token.Round:
                case Token.Abs:
                case Token.Max:
                case Token.Min:
                case Token.Sqrt:
                    // Functions and opening brackets wait on the stack. An opening bracket is
                    // later removed by a closing bracket or comma without being appended.
                    opensStack.Push(varToken.Token);
                    break;

                case Token.BracketEnd:
                    // Flushes everything inside the bracket. For example, in "(2+3)*4" the closing
                    // bracket appends Add and removes the bracket before Multiply arrives.
                    PopUntilBracketStart(expressionCreator, opensStack);
                    break;

                case Token.Comma:
                    // A comma flushes the current argument and re-pushes a bracket, so each
                    // argument of a multi-argument function is completed before the next one
                    // starts.
                    PopUntilBracketStart(expressionCreator, opensStack);
                    opensStack.Push(Token.BracketStart);
                    break;

                case Token.Add:
                case Token.Subtract:
                case Token.Multiply:
                case Token.Divide:
                case Token.Modulus:
                case Token.LeftShift:
                case Token.RightShift:
                case Token.UnsignedRightShift:
                case Token.BitwiseOr:
                case Token.BitwiseAnd:
                case Token.BitwiseXor:
                    // Binary operators pop operators of equal or higher precedence first, making
                    // them left-associative. For example, "8-3-2" becomes 8 3 - 2 -, and "2+3*4"
                    // becomes 2 3 4 * +.
                    PopUntilBracketStartOrLowerPrecedence(expressionCreator, opensStack, varToken.Token);
                    break;

                case Token.UnaryMinus:
                case Token.BitwiseNot:
                    // Unary operators pop only strictly higher precedence, so repeated unary
                    // operators stack up and apply right to left. For example, "--x" becomes x,
                    // then both minus signs.
                    PopUntilBracketStartOrLowerOrEqualPrecedence(expressionCreator, opensStack, varToken.Token);
                    break;

                default:
                    // Any token not listed, such as Final, aborts with a message-less
                    // ParserException.
                    throw new ParserException();
            }
        }

        // Operators still pending at the end are appended from the top of the stack down.
        while (opensStack.Count > 0)
        {
            expressionCreator.Append(opensStack.Pop());
        }
    }

    /// <summary>
    /// While in the stack is no bracketStart then Pop from stack and append to expression
    /// If bracketStart then Pop it but don't Append it to expression
    /// </summary>
    /// <param name="expressionCreator"></param>
    /// <param name="stack"></param>
    private static void PopUntilBracketStart(ExpressionCreator expressionCreator, Stack<Token> stack)
    {
        while (stack.Count > 0)
        {
            var token = stack.Pop();
            // The bracket is discarded and the loop ends, leaving older stack entries untouched.
            if (token == Token.BracketStart) break;
            expressionCreator.Append(token);
        }
    }

    private static void PopUntilBracketStartOrLowerPrecedence(ExpressionCreator expressionCreator, Stack<Token> stack, Token token)
    {
        while (true)
        {
            // A function on the stack has precedence 8, which no binary operator exceeds, so any
            // binary operator pops a pending function unless a bracket lies above it.
            if (stack.Count == 0 || stack.Peek() == Token.BracketStart || Precedence(token) > Precedence(stack.Peek()))
            {
                stack.Push(token);
                break;
            }
            expressionCreator.Append(stack.Pop());
        }
    }

    private static void PopUntilBracketStartOrLowerOrEqualPrecedence(ExpressionCreator expressionCreator, Stack<Token> stack, Token token)
    {
        while (true)
        {
            // The >= test lets a unary operator sit above an equal-precedence unary operator
            // instead of popping it.
            if (stack.Count == 0 || stack.Peek() == Token.BracketStart || Precedence(token) >= Precedence(stack.Peek()))
            {
                stack.Push(token);
                break;
            }
            expressionCreator.Append(stack.Pop());
        }
    }

    /// <summary>
    /// Gets the int value giving the mathematical precedence of the token.
    /// The highest precedence is eight (8) and the lowest is one (1).
    /// </summary>
    /// <param name="token">The token.</param>
    /// <returns></returns>
    /// <exception cref="ParserException"></exception>
    private static int Precedence(Token token)
    {
        // BracketStart never reaches this switch because callers test for it before calling.
        switch (token)
        {
            // All functions of pattern: XXXX(expr)
            case Token.Log:
            case Token.Log10:
            case Token.Cos:
            case Token.Acos:
            case Token.Sin:
            case Token.Asin:
            case Token.Tan:
            case Token.Atan:
            case Token.Atan2:
            case Token.Exp:
            case Token.Ln:
            case Token.Pow:
            case Token.Floor:
            case Token.Ceil:
            case Token.Round:
            case Token.Abs:
            case Token.Max:
            case Token.Min:
            case Token.Sqrt:
                // We consider function as higher priority then unary operators
                return 8;

            case Token.BitwiseNot:
            case Token.UnaryMinus:
                return 7;

            case Token.Multiply:
            case Token.Divide:
            case Token.Modulus:
                return 6;

            case Token.Add:
            case Token.Subtract:
                return 5;

            case Token.LeftShift:
            case Token.RightShift:
            case Token.UnsignedRightShift:
                return 4;

            case Token.BitwiseAnd:
                return 3;

            case Token.BitwiseXor:
                return 2;

            case Token.BitwiseOr:
                return 1;

            default:
                throw new ParserException();
        }
    }

    /// <summary>
    /// To Be Used by the ExpressionParser 
    /// </summary>
    /// <param name="stateName"></param>
    /// <returns></returns>
    internal static IState? GetStateFromStateName(StateName stateName)
    {
        // Any other state name yields null.
        return stateName switch
        {
            StateName.Expression => new ExpressionState(),
            StateName.ExprWb => new ExpressionWithBracketsState(),
            StateName.Final => new FinalState(),
            StateName.Function => new FunctionState(),
            StateName.Operator => new OperatorState(),
            StateName.UnaryMinus => new UnaryMinusState(),
            StateName.UnaryBitwiseNot => new UnaryBitwiseNotState(),
            StateName.Value => new ValueState(),
            _ => null,
        };
    }
    internal static StateName GetStateNameFromToken(Token token)
    {
        // Only Log, Log10, Exp, Ln and Pow map to Function. The other function tokens, brackets
        // and comma fall through to Final.
        return token switch
        {
            // State: Value
            Token.NumericConstant or Token.NumericHexConstant or Token.Variable
            or Token.E or Token.Pi or Token.LN10 or Token.LN2 or Token.LOG2E or Token.LOG10E or Token.SQRT1_2 or Token.SQRT2
                => StateName.Value,

            // State: Operator
            Token.Add or Token.Subtract or Token.Multiply or Token.Divide or Token.Modulus
                or Token.LeftShift or Token.RightShift or Token.UnsignedRightShift
                or Token.BitwiseOr or Token.BitwiseAnd or Token.BitwiseXor
                => StateName.Operator,

            // State: Function
            Token.Log or Token.Log10 or Token.Exp or Token.Ln or Token.Pow
            => StateName.Function,

            Token.UnaryMinus => StateName.UnaryMinus,
            Token.BitwiseNot => StateName.UnaryBitwiseNot,

            _ => StateName.Final,
        };
    }
}
