namespace Galmeria.Phoenix.Application.Bootstrapper
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Windows;

    using System.Xml.XPath;

    /// <summary>
    /// Provides localization support for the bootstrapper.
    /// </summary>
    public class LocalizationSupport
    {
        /// <summary>
        /// Gets the language.
        /// </summary>
        /// <value>
        /// The language.
        /// </value>
        public string Language { get; private set; }

        /// <summary>
        /// The string resources
        /// </summary>
        private readonly ResourceDictionary stringResources = Application.Current.Resources;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizationSupport"/> class.
        /// </summary>
        public LocalizationSupport()
        {
            // Language is read once, at construction; later edits to the manufacturer file are not
            // picked up by this instance.
            this.InitializeLanguage();
        }

        /// <summary>
        /// Gets the string using the specified key.
        /// </summary>
        /// <param name="key">The string key.</param>
        /// <returns>System.String with value from string resources (localized) or a placeholder string.</returns>
        public string GetString(string key)
        {
            // The language-qualified key is tried first, so "Title" with Language "de" looks up
            // "Title.de". If Language was never set, the key ends in a bare dot and normally
            // misses, falling through to the plain key.
            string fullKey = key + "." + this.Language;

            if (this.stringResources != null && this.stringResources.Contains(fullKey))
            {
                return this.stringResources[fullKey] as string;
            }

            // The unqualified key is the fallback for texts that have no entry for the selected
            // language.
            if (this.stringResources != null && this.stringResources.Contains(key))
            {
                return this.stringResources[key] as string;
            }

            // Missing texts come back wrapped in question marks, for example "?Title?", so they
            // show up on screen instead of throwing.
            return "?" + key + "?";
        }

        /// <summary>
        /// Initializes the language by checking in the manufacturer information file.
        /// </summary>
        private void InitializeLanguage()
        {
            try
            {
                string manufacturerInfo = ConfigurationManager.AppSettings["ManufacturerInfoLocation"];

                if (string.IsNullOrEmpty(manufacturerInfo))
                {
                    // Without a configured location, the file is expected next to this assembly.
                    // The fallback to the current directory covers a null directory name.
                    manufacturerInfo = Path.Combine(Path.GetDirectoryName(typeof(LocalizationSupport).Assembly.Location) ?? ".\\", "ManufacturerInfo.xml");
                }

                // If the file is absent, Language stays null and every lookup relies on the
                // unqualified keys.
                if (File.Exists(manufacturerInfo))
                {
                    using (var fs = new FileStream(manufacturerInfo, FileMode.Open, FileAccess.Read))
                    {
                        var xmlTree = System.Xml.Linq.XDocument.Load(fs);
                        // Both a missing element and malformed XML throw here, and the catch below
                        // leaves Language unset rather than failing startup.
                        this.Language = xmlTree.XPathSelectElement("ManufacturerInfo/SelectedLanguage").Value;
                    }
                }
            }
            catch (Exception)
            {
                // Cannot show exception because logging module is initialized afterwards
            }
        }
    }
}
