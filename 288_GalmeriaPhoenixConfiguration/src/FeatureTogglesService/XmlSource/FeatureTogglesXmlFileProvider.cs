/*
 * Finds and loads the feature toggle XML file that sits next to this assembly. The file's path and
 * whether it exists are resolved once, on first use, through a Lazy factory. LoadFile then parses
 * the file afresh on each call, and IsFeatureToggleLoggingEnabled reports only whether the file
 * was found. A file created or removed after that first check is not noticed.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureTogglesService.XmlSource
{
    using Syrora.MpConfig.Composition;
    using Microsoft.Extensions.Logging;

    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.Configuration.FeatureToggles.Logging;

    [Export(typeof(IFeatureTogglesXmlFileProvider), IsSingleton = true)]
    public class FeatureTogglesXmlFileProvider : IFeatureTogglesXmlFileProvider, IKnowFeatureToggleLoggingEnabled
    {
        private const string XmlFileName = "FeatureToggles.xml";

        private readonly ILoggerFactory? loggerFactory;
        private ILogger? logger;
        private ILogger? Logger => logger ??= loggerFactory?.CreateLogger<FeatureTogglesXmlFileProvider>();

        private readonly Lazy<FeatureTogglesFileInfo> featureTogglesFileInfo;

        [ImportingConstructor]
        public FeatureTogglesXmlFileProvider([Instance(IsOptional = true)] ILoggerFactory? loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            // Lazy puts off the disk check until one of the members first needs it, and runs the
            // factory once even when called from several threads.
            this.featureTogglesFileInfo = new Lazy<FeatureTogglesFileInfo>(FeatureTogglesFileInfoFactory);
        }

        public XElement? LoadFile()
        {
            var fileInfo = this.featureTogglesFileInfo.Value;

            // A missing file is a normal case: callers get null rather than an exception.
            if (!fileInfo.FileExists)
            {
                return null;
            }

            try
            {
                return XElement.Load(fileInfo.Path);
            }
            catch (Exception ex)
            {
                this.Logger?.LogError("Error loading XML configuration file", ex);
                // Any load or parse failure, such as malformed XML or an unreadable file, is
                // rethrown as FeatureTogglesException, with the original as its inner exception.
                throw new FeatureTogglesException("Error loading XML configuration file", ex);
            }
        }

        public bool IsFeatureToggleLoggingEnabled => this.featureTogglesFileInfo.Value.FileExists;

        private FeatureTogglesFileInfo FeatureTogglesFileInfoFactory()
        {
            // The file is expected in the directory of the assembly's location, for example a
            // build output folder holding both the DLL and FeatureToggles.xml.
            var applicationDirectoryPath = Path.GetDirectoryName(typeof(FeatureTogglesXmlFileProvider).Assembly.Location);
            if (applicationDirectoryPath != null)
            {
                var path = Path.Combine(applicationDirectoryPath, XmlFileName);
                this.Logger?.LogDebug("Path to the XML configuration file: '{0}'", path);
                if (File.Exists(path))
                {
                    return new FeatureTogglesFileInfo(path, true);
                }

                this.Logger?.LogDebug("XML configuration file does not exist.");
            }
            else
            {
                this.Logger?.LogDebug("Application directory path == null");
            }

            // Both failure paths give the same not-found record with an empty path, which LoadFile
            // never uses because it returns early.
            return new FeatureTogglesFileInfo(string.Empty, false);
        }

        private class FeatureTogglesFileInfo(string path, bool fileExists)
        {
            public string Path { get; } = path;

            public bool FileExists { get; } = fileExists;
        }
    }
}
