namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    using System;

    using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

    /// <summary>
    /// Class defining action trimmer locator data.
    /// </summary>
    public class ActionLocators
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionLocators"/> class.
        /// </summary>
        public ActionLocators()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionLocators"/> class.
        /// </summary>
        /// <param name="locatorTemplate">Tuple containing locator data.</param>
        /// <param name="locators">Trimmer locators.</param>
        public ActionLocators((int, string, string) locatorTemplate, TrimmerLocator[] locators)
        {
            // The template tuple is (trimmer index, locator, action type name), which GetLocators
            // in TrimmerLocatorService produces.
            this.ActionTypeName = locatorTemplate.Item3;
            // Resolves the action type by simple name inside this assembly and namespace. The
            // result is null when there is no such type, including an empty ActionType attribute.
            this.ActionType = typeof(ActionLocators).Assembly.GetType(typeof(ActionLocators).Namespace + "." + locatorTemplate.Item3);
            this.Locator = locatorTemplate.Item2;
            this.TrimmerLocator = locators;
            // The index is kept as text. A template without a TrimmerIndex attribute gives "0".
            this.TrimmerIndex = locatorTemplate.Item1.ToString();
        }

        /// <summary>
        /// Gets or sets the trimmer index.
        /// </summary>
        public string TrimmerIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the action type name.
        /// </summary>
        public string ActionTypeName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the trimmer locator.
        /// </summary>
        public string Locator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the trimmer locator collection.
        /// </summary>
        public TrimmerLocator[] TrimmerLocator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the action type.
        /// </summary>
        public Type ActionType
        {
            get;
            set;
        }
    }
}
