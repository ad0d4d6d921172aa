/*
 * Serves configuration documents, document collections and binaries, letting files in a local
 * override folder take precedence over the wrapped data accessor. The constructor scans that
 * folder once, fills three dictionaries keyed by file or folder name, and records in useOverrides
 * whether anything was loaded; nothing else in the class adds to them. Every public retrieval
 * wraps its work in a performance sensor, asks the matching TryGetOverride method first, and falls
 * through to the accessor only when no override key matches. Override keys join the id and the
 * version string with a dot, so versioned and unversioned requests hit different entries.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core
{
    public sealed class ConfigurationBackendReaderService
        : IConfigurationBackendReaderService
    {
        private readonly IConfigurationDataAccessorReader dataAccessor;
        private readonly IConfigurationDataAddressProvider configurationProvider;
        private readonly ILoggerFactory? loggerFactory;
        private ILogger? logger;
        /// <summary>
        /// Creates the logger from the factory on first use and caches it in logger; with no
        /// factory the result is null, nothing is cached, and callers' null-conditional calls
        /// simply skip logging.
        /// </summary>
        private ILogger? Logger
        {
            get
            {
                // Memoize the logger to avoid constant reevaluation of the expressions
                if(logger == null)
                {
                    var logs = loggerFactory?.CreateLogger<ConfigurationBackendReaderService>();
                    this.logger = logs;
                    return logs;
                }
                else
                {
                    return logger;
                }
            }
        }
        private Lazy<ILogger?> performanceSensorLogger;
        /// <summary>
        /// Override XML documents from the top level of the override folder, keyed by file name
        /// without extension, e.g. Settings.1.0.xml is stored under Settings.1.0.
        /// </summary>
        private readonly Dictionary<string, XElement> overrideDocuments = new();
        /// <summary>
        /// One collection per subfolder of the override folder, keyed by the subfolder name; each
        /// value holds the files of that subfolder that parsed as XML.
        /// </summary>
        private readonly Dictionary<string, XElement[]> overrideCollections = new();
        /// <summary>
        /// Raw bytes of .dll files from the top level of the override folder, keyed by file name
        /// without extension.
        /// </summary>
        private readonly Dictionary<string, byte[]> overrideBinaries = new();
        /// <summary>
        /// True only when at least one override of any kind was loaded; lets the TryGetOverride
        /// methods return before any dictionary lookup otherwise.
        /// </summary>
        private readonly bool useOverrides;

        public ConfigurationBackendReaderService(
            IConfigurationDataAccessorReader dataAccessor,
            ILoggerFactory? loggerFactory,
            IConfigurationDataAddressProvider configurationProvider)
        {
            this.dataAccessor = dataAccessor;
            this.loggerFactory = loggerFactory;
            this.performanceSensorLogger = new(() => loggerFactory?.CreateLogger("PerformanceSensors"));
            this.configurationProvider = configurationProvider;

            // Must run after the assignments above, since loading reads configurationProvider and
            // logs through Logger, which depends on loggerFactory.
            this.useOverrides = LoadOverrideDocuments(GetConfigurationOverrideFolder());
        }

        private string? GetConfigurationOverrideFolder()
        {
            // A null provider and a null path both end in no overrides being loaded.
            return configurationProvider?.ConfigurationDataOverridePath;
        }

        private bool LoadOverrideDocuments(string? rootPath)
        {
            if(string.IsNullOrWhiteSpace(rootPath))
            {
                return false; // rootPath is null or whitespace, skip loading
            }

            // A configured but missing folder is logged and treated as having no overrides rather
            // than failing construction.
            if(!Directory.Exists(rootPath))
            {
                Logger?.LogWarning($"Could not load configuration override documents from: {rootPath}. Directory does not exist.");
                return false;
            }

            Logger?.LogInformation($"Loading configuration override documents from: {rootPath}");

            // Only files directly in the folder are read here; subfolders are handled as
            // collections further down.
            var directories = Directory.EnumerateFiles(rootPath);
            foreach(var file in directories)
            {
                var extension = Path.GetExtension(file);
                // The extension test ignores case, so .XML and .Dll files are accepted as well.
                if(string.Equals(extension, ".xml", StringComparison.CurrentCultureIgnoreCase))
                {
                    // XML document file
                    try
                    {
                        var doc = XElement.Load(file);
                        // The stored element is what SerializeConstantsToBinary returns for the
                        // loaded file, not the parsed file itself; parse errors are logged and the
                        // file skipped, while any other exception, such as an I/O error or Add
                        // meeting a key already present, leaves the constructor.
                        overrideDocuments.Add(Path.GetFileNameWithoutExtension(file), doc.SerializeConstantsToBinary());
                        Logger?.LogInformation($"Added override document ({Path.GetFileNameWithoutExtension(file)}): {file}");
                    }
                    catch(XmlException xmlx)
                    {
                        Logger?.LogWarning($"Could not load override document: {file}. {xmlx.Message}");
                    }
                }
                else if(string.Equals(extension, ".dll", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Binary file
                    try
                    {
                        // Any failure in this branch, including a key already present, is logged
                        // and the file skipped.
                        overrideBinaries.Add(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                        Logger?.LogInformation($"Added override binary ({Path.GetFileNameWithoutExtension(file)}): {file}");
                    }
                    catch(Exception ex)
                    {
                        Logger?.LogWarning($"Could not load override binary: {file}. {ex.Message}");
                    }
                }
                else
                {
                    // Unknown file, log a warning
                    Logger?.LogWarning($"Unknown file extension while loading override document: {file}. Only supported extensions are .xml and .dll");
                }
            }

            // Each subfolder becomes one collection named after the folder; folders nested inside
            // it are not read.
            directories = Directory.EnumerateDirectories(rootPath);
            foreach(var subDir in directories)
            {
                // Every file in the subfolder is parsed as XML whatever its extension; files that
                // fail to parse are logged and dropped, and the rest keep the order the directory
                // enumeration returned them in.
                XElement[] collectionDocs = Directory.EnumerateFiles(subDir)
                    .Select(doc =>
                    {
                        try
                        {
                            return XElement.Load(doc);
                        }
                        catch(XmlException xmlx)
                        {
                            Logger?.LogWarning($"Could not load override collection document: {doc}. {xmlx.Message}");

                            return null;
                        }
                    })
                    .Where(doc => doc != null) // Avoid null inside of array
                    .Cast<XElement>()
                    .ToArray();

                // A subfolder with no parseable file is not added, so requests for its name fall
                // through to the data accessor.
                if(collectionDocs.Any())
                {
                    overrideCollections.Add(Path.GetFileName(subDir), collectionDocs.Cast<XElement>().ToArray());
                    Logger?.LogInformation($"Added override collection ({Path.GetFileName(subDir)}): {subDir}");
                }
                else
                {
                    Logger?.LogWarning($"No documents in override collection: {subDir}.");
                }
            }

            return overrideCollections.Any() || overrideDocuments.Any() || overrideBinaries.Any();
        }

        private bool TryGetOverrideDocument(string documentId, Version? version, out XElement? overrideDocument)
        {
            if(!useOverrides) // Exit before lookups when overrides aren't used
            {
                overrideDocument = null;
                return false;
            }

            // The key is the id alone without a version, otherwise id, dot and Version.ToString:
            // id Settings with new Version(1, 0) looks up Settings.1.0, while new Version(1, 0, 0)
            // looks up Settings.1.0.0, so the file name must match the version's component count.
            string overrideDocId = documentId + (version == null ? "" : $".{version}");

            // On a hit the caller gets the very instance held in the dictionary, so every caller
            // shares one object and changes made to it are seen by later lookups.
            if(!overrideDocuments.TryGetValue(overrideDocId, out overrideDocument))
            {
                overrideDocument = null;
                return false;
            }

            Logger?.LogInformation($"Override document for '{documentId}.{version}' loaded.");

            return true;
        }

        private bool TryGetOverrideCollection(string collectionId, Version? version, out XElement[] overrideCollection)
        {
            if(!useOverrides) // Exit before lookups when overrides aren't used
            {
                overrideCollection = Array.Empty<XElement>();
                return false;
            }

            string overrideIdWithVersion = collectionId + (version == null ? "" : $".{version}");

            // As with documents, a hit returns the same array instance on every call.
            if(!overrideCollections.TryGetValue(overrideIdWithVersion, out overrideCollection))
            {
                overrideCollection = Array.Empty<XElement>();
                return false;
            }

            Logger?.LogInformation($"Override collection for '{overrideIdWithVersion}' loaded.");

            return true;
        }

        private bool TryGetOverrideBinary(string binaryId, Version? version, out byte[] overrideBinary)
        {
            if(!useOverrides) // Exit before lookups when overrides aren't used
            {
                overrideBinary = Array.Empty<byte>();
                return false;
            }

            string overrideKeyWithVersion = binaryId + (version == null ? "" : $".{version}");

            // A hit returns the stored byte array itself, shared by every caller.
            if(!overrideBinaries.TryGetValue(overrideKeyWithVersion, out overrideBinary))
            {
                overrideBinary = Array.Empty<byte>();
                return false;
            }

            Logger?.LogInformation($"Override binary for '{overrideKeyWithVersion}' loaded.");

            return true;
        }

        public XElement RetrieveDocument(string documentId)
        {
            // The sensor is disposed when the method returns, so it spans the whole lookup; with
            // no factory it is null and the using does nothing.
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(RetrieveDocument)}({documentId})");

            return DoRetrieveDocument(documentId, null);
        }

        public XElement RetrieveDocument(string documentId, Version version)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(RetrieveDocument)}({documentId},{version})");

            return DoRetrieveDocument(documentId, version);
        }

        private XElement? DoRetrieveDocument(string documentId, Version? version)
        {
            if(TryGetOverrideDocument(documentId, version, out var document))
            {
                return document;
            }

            // The accessor overload is chosen by whether a version was given, so an unversioned
            // request never passes a null version to the accessor.
            return version == null ? dataAccessor.RetrieveDocument(documentId) : dataAccessor.RetrieveDocument(documentId, version);
        }

        public XElement[] RetrieveDocumentCollection(string collectionId)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(RetrieveDocumentCollection)}({collectionId})");

            return DoRetrieveDocumentCollection(collectionId, null);
        }

        public XElement[] RetrieveDocumentCollection(string collectionId, Version version)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(RetrieveDocumentCollection)}({collectionId},{version})");

            return DoRetrieveDocumentCollection(collectionId, version);
        }

        private XElement[] DoRetrieveDocumentCollection(string collectionId, Version? version)
        {
            if(TryGetOverrideCollection(collectionId, version, out var collection))
            {
                return collection;
            }

            return version == null ? dataAccessor.RetrieveDocumentCollection(collectionId) : dataAccessor.RetrieveDocumentCollection(collectionId, version);
        }

        public XElement? TryRetrieveDocument(string documentId, Version version = null)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(TryRetrieveDocument)}({documentId},{version})");

            // Same order as DoRetrieveDocument: an override wins even when the accessor has no
            // such document.
            if(TryGetOverrideDocument(documentId, version, out var document))
            {
                return document!;
            }

            // Only an existence answer of true leads to a retrieval; any other answer returns null
            // instead of calling RetrieveDocument.
            if(dataAccessor.DocumentExists(documentId, version) == true)
            {
                return version == null ? dataAccessor.RetrieveDocument(documentId) : dataAccessor.RetrieveDocument(documentId, version);
            }

            return null;
        }

        public byte[] RetrieveBinary(string binaryId)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(RetrieveBinary)}({binaryId})");

            return DoRetrieveBinary(binaryId, null);
        }

        public byte[] RetrieveBinary(string binaryId, Version version)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor(nameof(ConfigurationBackendReaderService), $"{nameof(RetrieveBinary)}({binaryId},{version})");

            return DoRetrieveBinary(binaryId, version);
        }

        private byte[] DoRetrieveBinary(string binaryId, Version? version)
        {
            if(TryGetOverrideBinary(binaryId, version, out var binary))
            {
                return binary!;
            }

            return version == null ? dataAccessor.RetrieveBinary(binaryId) : dataAccessor.RetrieveBinary(binaryId, version);
        }
    }
}
