/*
 * Answers per-view feature questions from a configuration document that is loaded on the first
 * query and kept while it is non-null. Each public query loads the document if needed, then passes
 * its own entry to one shared check. A missing document, a missing entry or an entry without a
 * view list means the feature is on for every view; otherwise the view must be listed by name.
 */
using System;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IProgramSelectorConfigurationHelper), IsSingleton = true)]
    public class ProgramSelectorConfigurationHelper : IProgramSelectorConfigurationHelper
    {
        /// <summary>
        /// Stays null until the first query, and is loaded again on the next query if loading
        /// returned null.
        /// </summary>
        private ProgramSelectorConfiguration config;
        /// <summary>
        /// Lazy delays resolving the configuration manager until a query first needs the document.
        /// </summary>
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;

        [ImportingConstructor]
        public ProgramSelectorConfigurationHelper(Lazy<IConfigurationManagerSupport> configurationManagerSupport)
        {
            this.configurationManagerSupport = configurationManagerSupport;
        }

        private void InitializeConfigLazilly()
        {
            if (config == null)
                config = configurationManagerSupport.Value.LoadConfigurationDocument<ProgramSelectorConfiguration>("ProgramSelectorConfiguration", "CommonUI");
        }

        private static bool IsFunctionalityPresent(string viewName, ProgramSelectorConfigurationEntry functionalityConfigElement)
        {
            // A missing entry enables the feature for all views; for example, a document without a
            // LinkedAppearAsUnlinked element makes LinkedAppearAsUnlinked return true.
            if (functionalityConfigElement?.Views == null)
                return true;

            // The comparison is exact and case-sensitive, and an empty view list returns false for
            // every view.
            return functionalityConfigElement.Views.Any(t => t.Name == viewName);
        }

        public bool HasProgramSelector(string viewName)
        {
            InitializeConfigLazilly();

            return IsFunctionalityPresent(viewName, config?.HasProgramSelector);
        }

        public bool ProgramChangeAllowed(string viewName)
        {
            InitializeConfigLazilly();

            return IsFunctionalityPresent(viewName, config?.ProgramChangeAllowed);
        }

        public bool ProgramLinkingAllowed(string viewName)
        {
            InitializeConfigLazilly();

            return IsFunctionalityPresent(viewName, config?.ProgramLinkingAllowed);
        }
        
        public bool LinkedAppearAsUnlinked(string viewName)
        {
            InitializeConfigLazilly();

            return IsFunctionalityPresent(viewName, config?.LinkedAppearAsUnlinked);
        }
    }
}
