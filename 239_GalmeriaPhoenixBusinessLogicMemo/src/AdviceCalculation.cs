/*
 * Holds one advice rule read from XML: a list of parameter names and prioritized expressions whose
 * [Name] tokens are filled from an IAdviceParameterResolver before they are evaluated. Evaluate
 * first rewrites every expression in place. It then computes them with DataTable.Compute in
 * ascending Priority order and stops at the first one that yields true, copying that expression's
 * AdviceId. Because substitution overwrites Expression, a second Evaluate on the same instance
 * sees text that is already substituted.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [Serializable]
    [Export(typeof(IAdviceCalculation), IsSingleton = true)]
    public class AdviceCalculation : IAdviceCalculation
    {
        /// <summary>
        /// Not read from XML; it is set only when Evaluate finds a true expression and is left
        /// unchanged otherwise.
        /// </summary>
        [XmlIgnore]
        public string AdviceId { get; private set; }

        public bool Evaluate(IAdviceParameterResolver adviceParameterResolver)
        {
            PrioritizedExpressions.ForEach(pe => ReplaceParameterTokens(adviceParameterResolver, pe));

            return EvaluateExpression();
        }

        public string ProgramIndex { get; set; }

        public Collection<string> ParameterNames { get; set; }

        public Collection<PrioritizedExpression> PrioritizedExpressions { get; set; }

        private void ReplaceParameterTokens(IAdviceParameterResolver adviceParameterResolver, PrioritizedExpression expression)
        {
            foreach (string parameterName in ParameterNames)
            {
                // The check looks for the bare name, while Replace targets the bracketed form and
                // swaps every occurrence at once, e.g. "[Program.UseDistribution] > 10" with 25
                // becomes "25.0000 > 10".
                if (expression.Expression.Contains(parameterName))
                {
                    string parameter = adviceParameterResolver.GetParameter(parameterName);
                    expression.Expression = expression.Expression.Replace("[" + parameterName + "]", parameter);

                    if (expression.Expression.Contains(parameterName))
                    {
                        ReplaceParameterTokens(adviceParameterResolver, expression);
                    }
                }
            }
        }

        private bool EvaluateExpression()
        {
            // The query is lazy, so once the first true expression is found (lowest Priority value
            // first), the later ones are never computed.
            var pridAdvice = PrioritizedExpressions
                .OrderBy(prioritizedExpression => prioritizedExpression.Priority)
                .Where(EvaluateExpression<bool>)
                .FirstOrDefault();

            if (pridAdvice != null)
            {
                this.AdviceId = pridAdvice.AdviceId;
                return true;
            }

            return false;
        }

        private static T EvaluateExpression<T>(PrioritizedExpression expression)
        {
            DataTable dt = null;
            try
            {
                dt = new DataTable { Locale = CultureInfo.InvariantCulture };
                // A result that is not a T makes the cast throw; that failure, like a parse error,
                // is traced and rethrown to the caller of Evaluate.
                return (T)dt.Compute(expression.Expression, string.Empty);
            }
            catch (Exception ex)
            {
                Trace.Write("Trying to compute expression " + expression.Expression + " Exception " + ex.Message);
                throw;
            }
            finally
            {
                dt?.Dispose();
            }
        }
    }
}
