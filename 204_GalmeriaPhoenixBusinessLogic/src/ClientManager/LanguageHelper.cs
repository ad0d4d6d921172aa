using System.Collections.Generic;
using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    /// <summary>
    /// Wrapper class for language. 
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// Gets the language elements.
        /// </summary>
        /// <param name="componentConfiguration">The configuration.</param>
        /// <returns>Collection containing the requested languages</returns>
        public static IEnumerable<XElement> GetLanguageElements(IQueryComponentConfiguration componentConfiguration)
        {
            // Every Language element nested anywhere under a Languages element is returned, at any
            // depth. The result is lazy, so the document is not walked until the caller enumerates
            // it.
            var document = componentConfiguration.GetConfigurationDocument("Shared", "LanguageConfiguration");
            return document.Descendants("Languages").Descendants("Language");
        }

        /// <summary>
        /// The place holder code for no selection
        /// </summary>
        public static string PlaceHolderCodeForNoSelection { get; } = "None";

        /// <summary>
        /// The internal attribute name
        /// </summary>
        public static string InternalAttributeName { get; } = "InternalName";

        /// <summary>
        /// The industry standard code attribute name
        /// </summary>
        public static string IsoCodeAttributeName { get; } = "IsoCode";
    }
}
