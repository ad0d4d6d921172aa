/*
 * Lists the token kinds of an arithmetic expression: brackets, operators, constants, variables,
 * math functions, named constants, comma, unary minus, and error and end markers.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Expressions
{
    internal enum Token
    {
        /// <summary>
        /// Values count up from 0 in declaration order, so Final is 47, and inserting a member
        /// shifts every value after it.
        /// </summary>
        BracketStart = 0,
        BracketEnd,
        Add,
        Subtract,
        Multiply,
        Divide,
        Modulus,
        LeftShift,
        RightShift,
        UnsignedRightShift,
        BitwiseNot,
        BitwiseOr,
        BitwiseAnd,
        BitwiseXor,
        NumericConstant,
        NumericHexConstant,
        Variable,
        Log,
        Log10,
        Cos,
        Acos,
        Sin,
        Asin,
        Tan,
        Atan,
        Atan2,
        Exp,
        Ln,
        Pow,
        Floor,
        Ceil,
        Round,
        Abs,
        Max,
        Min,
        Sqrt,
        E,
        Pi,
        LN10,
        LN2,
        LOG2E,
        LOG10E,
        SQRT1_2,
        SQRT2,
        Comma,
        UnaryMinus,
        Error,
        Final
    }
}
