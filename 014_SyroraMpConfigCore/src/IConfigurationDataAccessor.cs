using System;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Configuration data accessor interface
/// Top level interface for retrieving a data source to read the configuration from
/// </summary>
public interface IConfigurationDataAccessor
{
    /// <summary>
    /// Whether a specific document is present or not.
    /// </summary>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="version">The specified version of the document.</param>
    /// <returns>True if the document is present. False otherwise.</returns>
    bool DocumentExists(string documentId, Version version);

    /// <summary>
    /// Tells if a package is added or not.
    /// </summary>
    /// <param name="packageName">The name of the package.</param>
    /// <param name="packageCategory">The category of the package.</param>
    /// <param name="version">The version of the package.</param>
    bool PackageExists(string packageName, string packageCategory, Version version);
}
