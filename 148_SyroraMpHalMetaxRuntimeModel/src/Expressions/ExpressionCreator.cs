/*
 * Builds a LINQ expression tree over one double parameter from a postfix (reverse Polish) token
 * stream. Callers push operands with Append(double), or with Append(Token) for the variable and
 * named constants. Each operator or function token pops its operands off the shared stack and
 * pushes a new lambda whose body combines theirs. When the stream ends, GetCreatedExpression pops
 * the finished lambda, and ClearExpressionStack resets the stack between builds. Every lambda
 * declares the same ParameterExpression, so bodies taken from different stack entries can be
 * nested into one lambda without leaving an unbound parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;

namespace Syrora.MpHal.MetaxRuntimeModel.Expressions;

internal class ExpressionCreator
{
  /// <summary>
  /// Holds partial results in postfix order, with the most recently completed subexpression on top.
  /// Popping an empty stack throws InvalidOperationException, which is what happens when an
  /// operator arrives with too few operands.
  /// </summary>
  private readonly Stack<Expression<ExpressionMethod>> expressionStack = new();
  /// <summary>
  /// Each built lambda declares this one parameter, and a Variable token becomes a reference to it,
  /// so evaluating the final lambda with x substitutes x at every occurrence.
  /// </summary>
  private readonly ParameterExpression param = Expression.Parameter(typeof(double), "Var");

  /// <summary>
  /// Needed before a new build if an earlier one left entries behind, because GetCreatedExpression
  /// removes only the top entry.
  /// </summary>
  internal void ClearExpressionStack()
  {
    expressionStack.Clear();
  }

  /// <summary>
  /// A numeric literal becomes a constant lambda that ignores its parameter.
  /// </summary>
  internal void Append(double item)
  {
    expressionStack.Push(BuildConstantExpression(item, param));
  }

  /// <summary>
  /// Dispatches by arity. Binary operators and two-argument functions pop two entries, one-argument
  /// functions pop one, and Variable and named constants pop none. Any other token throws
  /// ParserException.
  /// </summary>
  internal void Append(Token token)
  {
    switch (token)
    {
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
      {
        // The right operand is popped first because it was pushed last: for the postfix input 8 2
        // - this gives right = 2 and left = 8, so the body is 8 - 2 = 6.
        Expression<ExpressionMethod> rightExpression = expressionStack.Pop();
        Expression<ExpressionMethod> leftExpression = expressionStack.Pop();
        expressionStack.Push(BuildOperatorExpression(token, leftExpression, rightExpression, param));
        break;
      }

      case Token.BitwiseNot:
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
      case Token.UnaryMinus:
      {
        Expression<ExpressionMethod> expression = expressionStack.Pop();
        expressionStack.Push(BuildFunction1ArgExpression(token, expression, param));
        break;
      }

      case Token.Atan2:
      case Token.Pow:
      case Token.Max:
      case Token.Min:
      {
        Expression<ExpressionMethod> rightExpression = expressionStack.Pop();
        Expression<ExpressionMethod> leftExpression = expressionStack.Pop();
        expressionStack.Push(BuildFunction2ArgExpression(token, leftExpression, rightExpression, param));
        break;
      }

      case Token.Variable:
      {
        expressionStack.Push(BuildVariableExpression(param));
        break;
      }

      case Token.E:
      case Token.Pi:
      case Token.LN10:
      case Token.LN2:
      case Token.LOG2E:
      case Token.LOG10E:
      case Token.SQRT1_2:
      case Token.SQRT2:
      {
        expressionStack.Push(BuildConstantExpression(token, param));
        break;
      }

      default:
      {
        throw new ParserException();
      }
    }
  }

  /// <summary>
  /// Returns and removes only the top entry, so for well-formed postfix input exactly one lambda is
  /// on the stack here. Entries left below it stay until ClearExpressionStack.
  /// </summary>
  internal Expression<ExpressionMethod> GetCreatedExpression()
  {
    return expressionStack.Pop();
  }

  private static Expression<ExpressionMethod> BuildConstantExpression(double value, ParameterExpression parameterExpression)
  {
    return Expression.Lambda<ExpressionMethod>(Expression.Constant(value), parameterExpression);
  }

  /// <summary>
  /// Maps named-constant tokens to doubles, e.g. LN2 is ln 2 ≈ 0.6931, LOG2E is log2 e ≈ 1.4427 and
  /// SQRT1_2 is √0.5 ≈ 0.7071. Tokens outside this set throw ArgumentOutOfRangeException rather
  /// than ParserException.
  /// </summary>
  private static Expression<ExpressionMethod> BuildConstantExpression(Token token, ParameterExpression parameterExpression)
  {
    switch (token)
    {
      case Token.E:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.E), parameterExpression);
      case Token.Pi:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.PI), parameterExpression);
      case Token.LN10:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.Log(10)), parameterExpression);
      case Token.LN2:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.Log(2)), parameterExpression);
      case Token.LOG2E:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.Log2(Math.E)), parameterExpression);
      case Token.LOG10E:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.Log10(Math.E)), parameterExpression);
      case Token.SQRT1_2:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.Sqrt(0.5)), parameterExpression);
      case Token.SQRT2:
        return Expression.Lambda<ExpressionMethod>(Expression.Constant(Math.Sqrt(2)), parameterExpression);
      default:
        throw new ArgumentOutOfRangeException(nameof(token), "Token is not a constant!");
    }
  }

  /// <summary>
  /// The body is the parameter itself, so the compiled lambda returns its argument unchanged.
  /// </summary>
  private static Expression<ExpressionMethod> BuildVariableExpression(ParameterExpression parameterExpression)
  {
    return Expression.Lambda<ExpressionMethod>(parameterExpression, parameterExpression);
  }

  /// <summary>
  /// Arithmetic cases combine the double bodies directly, and Modulo takes the sign of the left
  /// operand as C# double remainder does, so -7 % 3 gives -1. Bitwise and shift cases first convert
  /// both operands to int, truncating toward zero, then convert the int result back to double: 5.7
  /// &amp; 3.2 becomes 5 &amp; 3 = 1.
  /// </summary>
  private static Expression<ExpressionMethod> BuildOperatorExpression(Token token, Expression<ExpressionMethod> leftExpression, Expression<ExpressionMethod> rightExpression, ParameterExpression parameterExpression)
  {
    switch (token)
    {
      case Token.Add:
        return Expression.Lambda<ExpressionMethod>(Expression.Add(leftExpression.Body, rightExpression.Body), parameterExpression);
      case Token.Divide:
        return Expression.Lambda<ExpressionMethod>(Expression.Divide(leftExpression.Body, rightExpression.Body), parameterExpression);
      case Token.Multiply:
        return Expression.Lambda<ExpressionMethod>(Expression.Multiply(leftExpression.Body, rightExpression.Body), parameterExpression);
      case Token.Subtract:
        return Expression.Lambda<ExpressionMethod>(Expression.Subtract(leftExpression.Body, rightExpression.Body), parameterExpression);
      case Token.Modulus:
        return Expression.Lambda<ExpressionMethod>(Expression.Modulo(leftExpression.Body, rightExpression.Body), parameterExpression);
      case Token.LeftShift:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.LeftShift(Expression.Convert(leftExpression.Body, typeof(int)), Expression.Convert(rightExpression.Body, typeof(int))), typeof(double)), parameterExpression);
      case Token.RightShift:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.RightShift(Expression.Convert(leftExpression.Body, typeof(int)), Expression.Convert(rightExpression.Body, typeof(int))), typeof(double)), parameterExpression);
      case Token.BitwiseAnd:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.And(Expression.Convert(leftExpression.Body, typeof(int)), Expression.Convert(rightExpression.Body, typeof(int))), typeof(double)), parameterExpression);
      case Token.BitwiseXor:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.ExclusiveOr(Expression.Convert(leftExpression.Body, typeof(int)), Expression.Convert(rightExpression.Body, typeof(int))), typeof(double)), parameterExpression);
      case Token.BitwiseOr:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.Or(Expression.Convert(leftExpression.Body, typeof(int)), Expression.Convert(rightExpression.Body, typeof(int))), typeof(double)), parameterExpression);
      // The left operand goes double to long to uint, so a negative value wraps into the unsigned
      // range instead of keeping its sign. For example, -1 becomes 4294967295, and shifting it
      // right by 28 gives 15, where a signed shift would give -1.
      case Token.UnsignedRightShift:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.RightShift(Expression.Convert(Expression.Convert(leftExpression.Body, typeof(long)), typeof(uint)), Expression.Convert(rightExpression.Body, typeof(int))), typeof(double)), parameterExpression);
      default:
        throw new ParserException("Unknown math operation");
    }
  }

  /// <summary>
  /// Pow uses Expression.Power, which for doubles evaluates like Math.Pow. Max and Min are looked
  /// up with an explicit (double, double) signature because Math overloads them for several numeric
  /// types. The left operand becomes the first argument, so postfix 1 0 atan2 gives Atan2(1, 0) =
  /// π/2.
  /// </summary>
  private static Expression<ExpressionMethod> BuildFunction2ArgExpression(Token token, Expression<ExpressionMethod> leftExpression, Expression<ExpressionMethod> rightExpression, ParameterExpression parameterExpression)
  {
    switch (token)
    {
      case Token.Pow:
        return Expression.Lambda<ExpressionMethod>(Expression.Power(leftExpression.Body, rightExpression.Body), parameterExpression);
      case Token.Atan2:
      {
        Type[] parameterTypes = { typeof(double), typeof(double) };
        Expression[] parameters = { leftExpression.Body, rightExpression.Body };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Atan2", parameterTypes)!, parameters), parameterExpression);
      }

      case Token.Max:
      {
        Type[] parameterTypes = { typeof(double), typeof(double) };
        Expression[] parameters = { leftExpression.Body, rightExpression.Body };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Max", parameterTypes)!, parameters), parameterExpression);
      }

      case Token.Min:
      {
        Type[] parameterTypes = { typeof(double), typeof(double) };
        Expression[] parameters = { leftExpression.Body, rightExpression.Body };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Min", parameterTypes)!, parameters), parameterExpression);
      }

      default:
        throw new ParserException("Unknown math function");
    }
  }

  /// <summary>
  /// Each case calls the matching System.Math method on the operand body, and both Log and Ln map
  /// to the natural logarithm, so log of e yields 1. Log, Floor, Ceiling, Round and Abs have
  /// several Math overloads, so they are looked up with a (double) signature.
  /// </summary>
  private static Expression<ExpressionMethod> BuildFunction1ArgExpression(Token token, Expression<ExpressionMethod> expression, ParameterExpression parameterExpression)
  {
    switch (token)
    {
      case Token.Log10:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Log10")!, expression.Body), parameterExpression);
      case Token.Log:
      case Token.Ln:
      {
        Type[] parameterTypes = { typeof(double) };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Log", parameterTypes)!, expression.Body), parameterExpression);
      }

      case Token.Exp:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Exp")!, expression.Body), parameterExpression);
      case Token.Acos:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Acos")!, expression.Body), parameterExpression);
      case Token.Cos:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Cos")!, expression.Body), parameterExpression);
      case Token.Asin:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Asin")!, expression.Body), parameterExpression);
      case Token.Sin:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Sin")!, expression.Body), parameterExpression);
      case Token.Atan:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Atan")!, expression.Body), parameterExpression);
      case Token.Tan:
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Tan")!, expression.Body), parameterExpression);
      case Token.Floor:
      {
        Type[] parameterTypes = { typeof(double) };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Floor", parameterTypes)!, expression.Body), parameterExpression);
      }

      case Token.Ceil:
      {
        Type[] parameterTypes = { typeof(double) };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Ceiling", parameterTypes)!, expression.Body), parameterExpression);
      }

      // Math.Round(double) rounds midpoints to the nearest even integer, so 2.5 gives 2 and 3.5
      // gives 4.
      case Token.Round:
      {
        Type[] parameterTypes = { typeof(double) };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Round", parameterTypes)!, expression.Body), parameterExpression);
      }

      case Token.Abs:
      {
        Type[] parameterTypes = { typeof(double) };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Abs", parameterTypes)!, expression.Body), parameterExpression);
      }

      case Token.Sqrt:
      {
        Type[] parameterTypes = { typeof(double) };
        return Expression.Lambda<ExpressionMethod>(Expression.Call(typeof(Math).GetMethod("Sqrt", parameterTypes)!, expression.Body), parameterExpression);
      }

      // The operand is truncated to int before the ones' complement, so 5.9 becomes ~5 = -6.
      case Token.BitwiseNot:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.OnesComplement(Expression.Convert(expression.Body, typeof(int))), typeof(double)), parameterExpression);
      // Unlike the bitwise cases, negation keeps the fractional part, so 2.5 gives -2.5.
      case Token.UnaryMinus:
        return Expression.Lambda<ExpressionMethod>(Expression.Convert(Expression.Negate(expression.Body), typeof(double)), parameterExpression);
      default:
        throw new ParserException("Unknown function");
    }
  }
}
