/*
 * Reads the product models that count as pediatric instruments from the component configuration
 * and answers whether a given model is one of them. The list is read once at construction and
 * looked up by exact string match.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;


namespace Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine
{
    public interface IPediatricInstruments
    {
        bool Contains(string productModel);
    }

    [Export(typeof(IPediatricInstruments), IsSingleton = true)]
    public class PediatricInstruments : IPediatricInstruments
    {
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        private string[] pediatricInstruments;

        [ImportingConstructor]
        public PediatricInstruments(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
            // Loading here resolves the lazy configuration at construction, so the array is filled
            // before the first lookup.
            LoadPediatricInstruments();
        }

        private void LoadPediatricInstruments()
        {
            var config = componentConfiguration.Value.GetConfigurationDocument("PediatricFittingModeEngine",
                "PediatricInstruments");
            // Every PediatricInstrument element at any depth adds its Id attribute value, so
            // duplicates are kept.
            pediatricInstruments = config.Descendants("PediatricInstrument")
                .Select(x => x.Attribute("Id").Value)
                .ToArray();
        }

        public bool Contains(string productModel)
        {
            if (pediatricInstruments == null)
            {
                LoadPediatricInstruments();
            }

            // The match is ordinal and case-sensitive, and a null product model returns false.
            return pediatricInstruments.Contains(productModel);
        }
    }
}
