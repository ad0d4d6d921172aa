/*
 * Extends a WPF validation result with the value a constraint produced, so callers get both
 * validity and the possibly rewritten value.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class ApplyResult : ValidationResult
    {
        public ApplyResult(bool isValid, object constrainedValue, object errorContent) : base(isValid, errorContent)
        {
            ConstrainedValue = constrainedValue;
        }

        public object ConstrainedValue { get; set; }
    }
}
