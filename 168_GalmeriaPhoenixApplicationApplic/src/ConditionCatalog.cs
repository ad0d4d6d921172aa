/*
 * Keeps a concurrent map from condition IDs to predicates over an object, so code can register a
 * check under a name and evaluate it elsewhere. Registering under an existing ID replaces its
 * predicate, and removal goes by ID alone. Lookups with a null or empty ID fail, and failed
 * lookups or changes are written to the optional log with a stack trace. IsTrue combines lookup
 * and evaluation and treats an unknown ID as false.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Exports an implementation of the <see cref="IConditionCatalog"/> interface.
    /// </summary>
    [Export(typeof(IConditionCatalog), IsSingleton = true)]
    public sealed class ConditionCatalog : IConditionCatalog, ILoggable
    {
        /// <summary>
        /// May be null when no logging service is composed; Logging then returns null.
        /// </summary>
        private readonly Lazy<ILogging<ConditionCatalog>> logging;

        /// <summary>
        /// Stores the conditions with ID as key and an instance of a delegate with one parameter as value.
        /// </summary>
        private readonly ConcurrentDictionary<string, Func<object, bool>> conditions = new ConcurrentDictionary<string, Func<object, bool>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionCatalog"/> class.
        /// </summary>
        /// <param name="logging">
        /// Imports a <see cref="Lazy{T}"/> to avoid loading the assembly "Galmeria.Phoenix.ApplicationService.LoggingService"
        /// if the log is not used.
        /// </param>
        [ImportingConstructor]
        public ConditionCatalog([Instance(IsOptional = true)] Lazy<ILogging<ConditionCatalog>> logging = null)
        {
            this.logging = logging;
        }

        public ILogging Logging => this.logging?.Value;

        internal string[] GetRegisteredConditions()
        {
            return this.conditions.Keys.ToArray();
        }

        /// <inheritdoc/>
        public Func<object, bool> GetCondition(string conditionId)
        {
            // Reuses TryGetCondition, so null or empty IDs take the same not-found path as unknown
            // ones.
            if (this.TryGetCondition(conditionId, out Func<object, bool> condition))
            {
                return condition;
            }

            if (this.Log().IsInfoEnabled)
            {
                // Unlike the register and unregister paths, this appends the whole
                // Environment.StackTrace rather than the shortened one.
                this.Log().Info("There is no condition with ID '" + conditionId + "'" + Environment.StackTrace);
            }

            return null;
        }

        /// <inheritdoc/>
        public bool TryGetCondition(string conditionId, out Func<object, bool> condition)
        {
            if (string.IsNullOrEmpty(conditionId))
            {
                condition = null;
                return false;
            }

            return this.conditions.TryGetValue(conditionId, out condition);
        }

        /// <inheritdoc/>
        public void RegisterCondition(string conditionId, Func<object, bool> condition)
        {
            // AddOrUpdate returns the value left in the map, and the update delegate returns the
            // new condition, so the reference check succeeds whenever the store happened; an empty
            // ID or null condition falls through to the error log.
            if (!string.IsNullOrEmpty(conditionId)
                && condition != null
                && ReferenceEquals(this.conditions.AddOrUpdate(conditionId, condition, (key, existing) => condition), condition))
            {
                return;
            }

            if (this.Log().IsErrorEnabled)
            {
                this.Log().Error("Unable to add or update condition with ID '" + conditionId + "'" + GetSignificantStackTrace());
            }
        }

        /// <inheritdoc/>
        public void UnregisterCondition(string conditionId)
        {
            // Any predicate under the ID is removed; a missing ID logs an error instead.
            if (!string.IsNullOrEmpty(conditionId)
                && this.conditions.TryRemove(conditionId, out _))
            {
                return;
            }

            if (this.Log().IsErrorEnabled)
            {
                this.Log().Error("Unable to remove condition with ID '" + conditionId + "'" + GetSignificantStackTrace());
            }
        }

        /// <inheritdoc/>
        public bool IsTrue(string conditionId, object parameter)
        {
            // An unknown ID gives false after GetCondition logs it; an exception thrown by the
            // predicate is not caught here.
            return this.GetCondition(conditionId)?.Invoke(parameter) ?? false;
        }

        private static string GetSignificantStackTrace()
        {
            string fullStackTrace = Environment.StackTrace;
            string[] split = fullStackTrace.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            if (split.Length >= 10)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int i = 1; i < 10; i++)
                {
                    builder.AppendLine(split[i]);
                }

                builder.Append("   ...");
                return builder.ToString();
            }

            return fullStackTrace;
        }
    }
}
