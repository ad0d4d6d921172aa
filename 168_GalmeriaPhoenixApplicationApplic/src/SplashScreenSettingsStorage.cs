/*
 * Turns splash screen settings into an XML document of comma-separated time stamps and back,
 * handing file access to the injected settings file service. Load and Save both swallow a fixed
 * set of file and format exceptions, so a bad or missing file yields empty settings rather than a
 * failure.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Xml;
    using System.Xml.Linq;

    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Implementation of the splash screen settings service.
    /// </summary>
    [Export(typeof(ISplashScreenSettingsStorage), IsSingleton = true)]
    public class SplashScreenSettingsStorage : ISplashScreenSettingsStorage
    {
        private readonly ISplashScreenSettingsFile file;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreenSettingsStorage"/> class.
        /// </summary>
        /// <param name="file">imports the splash screen settings file handler.</param>
        [ImportingConstructor]
        public SplashScreenSettingsStorage(ISplashScreenSettingsFile file)
        {
            this.file = file;
        }

        /// <inheritdoc />
        public SplashScreenSettings Load()
        {
            // This empty list is what Load returns when no file exists or parsing throws before
            // the assignment below.
            List<double> tmpParsedTimeStampsCollection = new List<double>();

            try
            {
                XDocument load = this.file.LoadFile();
                if (load != null)
                {
                    string tmtStampsString = load.Root?.Element(XName.Get("TimeStamps"))?.Value;
                    // Values are parsed with the invariant culture: "1.5,2.25" gives [1.5, 2.25].
                    // An empty element splits to one empty string, which throws FormatException
                    // and keeps the empty list. A missing TimeStamps element leaves the collection
                    // null.
                    tmpParsedTimeStampsCollection = tmtStampsString?.Split(',')
                        .Select(val => double.Parse(val, CultureInfo.InvariantCulture))
                        .ToList();
                }
            }
            catch (Exception e) when (e is FileNotFoundException
                                      || e is DirectoryNotFoundException
                                      || e is SecurityException
                                      || e is ArgumentNullException
                                      || e is FormatException
                                      || e is XmlException)
            {
            }

            return new SplashScreenSettings(tmpParsedTimeStampsCollection);
        }

        /// <inheritdoc />
        public void Save(SplashScreenSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Settings without time stamps are written as an empty element.
            var timeStampsString = string.Empty;

            if (settings.TimeStamps != null)
            {
                // Invariant formatting keeps '.' as the decimal separator, so Load can parse the
                // values on any locale.
                timeStampsString = string.Join(
                    ",",
                    settings.TimeStamps.Select(t => t.ToString(CultureInfo.InvariantCulture)).ToArray());
            }

            XElement timeStamps = new XElement(XName.Get("TimeStamps"), timeStampsString);
            XElement root = new XElement(XName.Get("SplashScreenSettings"), timeStamps);
            XDocument input = new XDocument(root);

            try
            {
                // Only the listed exception types are swallowed; others from the file service
                // propagate.
                this.file.SaveFile(input);
            }
            catch (Exception e) when (e is FileNotFoundException
                                      || e is DirectoryNotFoundException
                                      || e is SecurityException
                                      || e is ArgumentNullException)
            {
            }
        }
    }
}
