/*
 * Priority levels of lockable office handlers: Low to Override take values 3 down to 0, and Normal
 * has its own value, 200.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public enum LockableOfficePriority
    {
        /// <summary>
        /// Used for e.g. LiveCounseling views
        /// </summary>
        Low = 3,
        Medium = 2,
        High = 1,
        Override = 0,
        Normal = 200,
        /// <summary>
        /// These three names alias Medium, High and Override and add no new values.
        /// </summary>
        MEDIUM = Medium,
        Higher = High,
        OverridePriorityHandler = Override,
    }
}
