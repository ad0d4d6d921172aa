namespace GALMERIA.RemoteAssistance.Common
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// Argument checks named by lambda, e.g. <c>Check.ThrowIfNull(() =&gt; configuration)</c>.
    /// </summary>
    public static class Check
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> naming the first argument whose value is null.
        /// </summary>
        public static void ThrowIfNull(params Expression<Func<object>>[] arguments)
        {
            foreach (var argument in arguments)
            {
                if (argument.Compile()() == null)
                {
                    throw new ArgumentNullException(NameOf(argument));
                }
            }
        }

        private static string NameOf(Expression<Func<object>> argument)
        {
            var body = argument.Body is UnaryExpression unary ? unary.Operand : argument.Body;
            return body is MemberExpression member ? member.Member.Name : body.ToString();
        }
    }
}
