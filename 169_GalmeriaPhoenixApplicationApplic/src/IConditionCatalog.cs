using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IConditionCatalog
    {
        /// <summary>
        /// Gets the condition. in case that the condition has not been registered, an error will be thrown
        /// </summary>
        /// <param name="conditionId">The condition id.</param>
        /// <returns></returns>
        Func<object, bool> GetCondition(string conditionId);

        /// <summary>
        /// Tries to get a condition.
        /// </summary>
        /// <param name="conditionId">The condition identifier.</param>
        /// <param name="condition">The condition.</param>
        /// <returns></returns>
        bool TryGetCondition(string conditionId, out Func<object, bool> condition);

        /// <summary>
        /// Registers the condition.
        /// </summary>
        /// <param name="conditionId">The condition id.</param>
        /// <param name="condition">The condition.</param>
        void RegisterCondition(string conditionId, Func<object, bool> condition);

        /// <summary>
        /// Unregisters the condition.
        /// </summary>
        /// <param name="conditionId">The condition id.</param>
        void UnregisterCondition(string conditionId);

        /// <summary>
        /// Evaluates the registered condition for the given parameter.
        /// </summary>
        bool IsTrue(string conditionId, object parameter);
    }
}
