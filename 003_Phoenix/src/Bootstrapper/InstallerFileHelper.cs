/*
 * Keeps an XML settings file in memory: it is loaded once and saved back on request.
 * ManufacturerInfo reads and edits named child elements of its root. Reads return null when the
 * file was absent or failed to load. Edits change only the in-memory document until
 * SaveConfiguration writes it to Path.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Phoenix.Bootstrapper
{
    public abstract class ConfigurationDocument
    {
        public ILogging Logger { get; set; }
        protected string Path { get; set; }

        protected XElement Document { get; set; }

        protected ConfigurationDocument(string path, ILogging logger)
        {
            Logger = logger;
            Path = path;
            LoadConfiguration();
        }
        /// <summary>
        /// Leaves Path and Document unset, so a subclass using this constructor must set Path and
        /// call LoadConfiguration itself.
        /// </summary>
        protected ConfigurationDocument(ILogging logger)
        {
            Logger = logger;
        }

        protected void LoadConfiguration()
        {
            // Loads only once: an existing Document is kept, and a missing file leaves Document
            // null. Only IOException is caught and logged; other load errors reach the caller.
            if (!string.IsNullOrEmpty(Path) &&
                Document == null &&
                File.Exists(Path))
            {
                try
                {
                    Document = XElement.Load(Path);
                }
                catch (IOException ioEx)
                {
                    Logger.LogStandard($"Exception when loading '{Path}' : " + ioEx.StackTrace);
                }
            }
        }

        public void SaveConfiguration()
        {
            try
            {
                // With no loaded document, nothing is written.
                Document?.Save(Path);
            }
            catch (IOException ioEx)
            {
                Logger.LogStandard($"Exception when saving '{Path}' : " + ioEx.StackTrace);
            }
        }
    }

    public class ManufacturerInfo : ConfigurationDocument
    {
        public ManufacturerInfo(string path, ILogging logger)
            : base(path, logger)
        {
            if (Document != null)
            {
                Logger?.LogStandard($"Pre-installed Customer: {Customer}, Market: {MarketName}, Language: {SelectedLanguage}, Media: {MediaType}");
            }
        }

        public string SelectedLanguage => GetElementValue("SelectedLanguage");
        public string Customer => GetElementValue("Customer");
        public string MarketName { get => GetElementValue("MarketName"); set => AddOrModifyElement("MarketName", value); }
        public string MediaType => GetElementValue("MediaType");

        private string GetElementValue(string name) => Document?.Element(name)?.Value;

        /// <summary>
        /// Does nothing without a loaded document. Otherwise it creates the element under the root
        /// if absent and replaces its text.
        /// </summary>
        private void AddOrModifyElement(string name, string value)
        {
            if (Document == null)
                return;

            XElement element = Document.Element(name);

            if (element == null)
            {
                element = new XElement(name);
                Document.Add(element);
            }

            element.Value = value;
        }
    }
}
