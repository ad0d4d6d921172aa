// Stand-in for System.Linq.Dynamic.DynamicExpression: hands the parsing on to System.Linq.Dynamic.Core.
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace System.Linq.Dynamic
{
    public static class DynamicExpression
    {
        /// <summary>
        /// Parses <paramref name="expression"/> into a lambda over <paramref name="parameters"/> returning
        /// <paramref name="resultType"/>; @0, @1 ... in the text refer to <paramref name="values"/>.
        /// </summary>
        public static LambdaExpression ParseLambda(ParameterExpression[] parameters, Type resultType, string expression, params object[] values)
        {
            return DynamicExpressionParser.ParseLambda(parameters, resultType, expression, values);
        }
    }
}
