using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Enumeration of all possible assistance rule states.
    /// </summary>
    public enum AssistanceRuleState
    {
        /// <summary>
        /// Very low assistance from the customer.
        /// </summary>
        VeryLow = 0,

        /// <summary>
        /// Low level assistance from the customer.
        /// </summary>
        Low = 1,

        /// <summary>
        /// Medium level assistance from the customer.
        /// </summary>
        Medium = 2,

        /// <summary>
        /// High level assistance from the customer.
        /// </summary>
        High = 3,

        /// <summary>
        /// Very high level assistance from the customer.
        /// </summary>
        VeryHigh = 4,
        NoAssistance = 5
    }
}
