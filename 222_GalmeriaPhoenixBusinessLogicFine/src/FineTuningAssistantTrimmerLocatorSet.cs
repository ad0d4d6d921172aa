namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Class defining the trimmer locator data.
    /// </summary>
    public class FineTuningAssistantTrimmerLocatorSet
    {
        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public string Priority
        {
            // Holds the priority number (1 to 3) as text. It stays null when no priority had all
            // of its locators available.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the validation action.
        /// </summary>
        public string ValidateActionType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the validation rule.
        /// </summary>
        public string ValidationRule
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the trimmer locator.
        /// </summary>
        public IEnumerable<ActionLocators> TrimmerLocator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the trimmer locator type.
        /// </summary>
        public Type TypeToValidate
        {
            // Resolved from ValidateActionType within this namespace; it is null when no such type
            // exists.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the unavailable indices.
        /// </summary>
        public IEnumerable<int> UnavailableTrimmerIndices
        {
            // Indices of locator templates that were not found, collected from every priority
            // tried up to the one returned.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the trimmer alias.
        /// </summary>
        public string TrimmerAlias
        {
            // Matches the alias keys in ITextToTrimmerMapping, which combine it with an index to
            // find an unavailable text.
            get;
            set;
        }
    }
}
