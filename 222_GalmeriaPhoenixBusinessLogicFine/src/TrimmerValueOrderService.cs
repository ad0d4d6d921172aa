/*
 * Reads the KeyValue entries for a named trimmer from the TrimmerValueOrder configuration document
 * into a dictionary. Each Key attribute maps to the integer held in the element's text. Both the
 * configuration service and the document are resolved on the first call.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.ComponentConfiguration;

    [Export(typeof(ITrimmerValueOrderService), IsSingleton = true)]
    internal class TrimmerValueOrderService : ITrimmerValueOrderService
    {
        private readonly Lazy<XElement> trimmerConfigDoc;

        [ImportingConstructor]
        internal TrimmerValueOrderService(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.trimmerConfigDoc = new Lazy<XElement>(() => componentConfiguration.Value.GetConfigurationDocument("FineTuningAssistantManager", "TrimmerValueOrder"));
        }

        /// <summary>
        /// The ordering compares the text as strings, not as numbers, and a Dictionary does not
        /// guarantee enumeration order. Non-numeric text makes int.Parse throw, and a repeated or
        /// missing Key makes ToDictionary throw.
        /// </summary>
        public IDictionary<string, int> GetTrimmerValuesOrder(string trimmerName)
            => this.trimmerConfigDoc.Value.Descendants("KeyValue")
                .Where(e => e.Parent?.Attribute("Name")?.Value == trimmerName)
                .OrderBy(e => e.Value)
                .Select(e => new
                {
                    Key = e.Attribute("Key")?.Value,
                    Value = int.Parse(e.Value),
                }).ToDictionary(k => k.Key, v => v.Value);
    }
}
