/*
 * Reads and edits single settings in the log4net XML file located by the configuration provider.
 * The document is loaded on first access and kept in memory, so every get, set and insert works on
 * that copy until Save writes it back to the same path; later outside edits to the file are not
 * seen. Each ConfigurationSetting maps to a fixed element, MaximumFileSize under the appender
 * chosen by name and the others under root, with the value held in that element's value attribute.
 */
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    [Export(typeof(ILoggingConfigurator), IsSingleton = true)]
    public class LoggingConfigurator : ILoggingConfigurator
    {
        /// <summary>
        /// Captured once at construction; the provider is not consulted again.
        /// </summary>
        private readonly string configurationFilePath;

        private XDocument configurationFile;

        [ImportingConstructor]
        public LoggingConfigurator(ILoggingConfigurationProvider loggingConfigurationProvider)
        {
            this.configurationFilePath = loggingConfigurationProvider.Log4NetConfigurationPath;
        }

        public void SetSettingValue(ConfigurationSetting configurationSetting, object value, string appenderName = "LogFile")
        {
            // Does nothing when the element or its value attribute is absent; it never creates
            // either.
            var element = GetSettingElement(configurationSetting, appenderName);
            this.SetSettingElementValue(element, value);
        }

        public void AddElementAfter(ConfigurationSetting configurationSettingExisting, ConfigurationSetting configurationSettingToAdd, object value, string appenderName = "LogFile")
        {
            // The existing element must be present, or AddAfterSelf is called on null and throws.
            var elementExisting = GetSettingElement(configurationSettingExisting, appenderName);
            var elementToAdd = this.CreateSettingElement(configurationSettingToAdd, value);
            elementExisting.AddAfterSelf(elementToAdd);
        }

        public object GetSettingValue(ConfigurationSetting configurationSetting, string appenderName = "LogFile")
        {
            // Returns the attribute text as a string, or null when the element or attribute is
            // missing.
            var element = GetSettingElement(configurationSetting, appenderName);
            return this.GetSettingElementValue(element);
        }

        public void Save()
        {
            this.ConfigurationFile.Save(this.configurationFilePath);
        }

        private XElement CreateSettingElement(ConfigurationSetting configurationSetting, object value)
        {
            XElement element;
            switch (configurationSetting)
            {
                case ConfigurationSetting.Level:
                    element = new XElement("level");
                    break;

                case ConfigurationSetting.MaximumFileSize:
                    element = new XElement("maximumFileSize");
                    break;

                case ConfigurationSetting.ShouldSynchronizeWithPreferences:
                    element = new XElement("shouldSynchronizeWithPreferences");
                    break;

                case ConfigurationSetting.ComplexLoggingExpiryDate:
                    element = new XElement("complexLoggingExpiryDate");
                    break;

                // Unmapped settings yield null.
                default:
                    return null;
            }

            // Stores value's string form in a value attribute, matching what the getters read.
            element.SetAttributeValue("value", value);
            return element;
        }

        private XElement GetSettingElement(ConfigurationSetting configurationSetting, string appenderName)
        {
            switch (configurationSetting)
            {
                case ConfigurationSetting.Level:
                    // SingleOrDefault throws when the document holds more than one root element
                    // and yields null when it holds none.
                    return this.ConfigurationFile.Descendants("root").SingleOrDefault()?.Element("level");

                case ConfigurationSetting.MaximumFileSize:
                    // The appender is matched by its name attribute, LogFile by default; two
                    // appenders with that name make SingleOrDefault throw.
                    return this.ConfigurationFile.Descendants("appender").SingleOrDefault(e => (string) e.Attribute("name") == appenderName)
                        ?.Element("maximumFileSize");

                case ConfigurationSetting.ShouldSynchronizeWithPreferences:
                    return this.ConfigurationFile.Descendants("root").SingleOrDefault()?.Element("shouldSynchronizeWithPreferences");

                case ConfigurationSetting.ComplexLoggingExpiryDate:
                    return this.ConfigurationFile.Descendants("root").SingleOrDefault()?.Element("complexLoggingExpiryDate");
                default:
                    return null;
            }
        }

        private void SetSettingElementValue(XElement element, object value)
        {
            // XAttribute.SetValue throws on a null value.
            element?.Attribute("value")?.SetValue(value);
        }

        private object GetSettingElementValue(XElement element)
        {
            return element?.Attribute("value")?.Value;
        }

        private XDocument ConfigurationFile
        {
            get
            {
                // Loaded only once; an empty path leaves the document null.
                if (this.configurationFile == null && !string.IsNullOrEmpty(this.configurationFilePath))
                {
                    this.configurationFile = XDocument.Load(this.configurationFilePath);
                }

                return this.configurationFile;
            }
        }
    }
}
