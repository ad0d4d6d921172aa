using System;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Implements an updater for the backend: inserting and updating documents and handling packages.
/// </summary>
public interface IConfigurationBackendUpdaterService
{
    /// <summary>
    /// Updates a document with the latest version.
    /// </summary>
    /// <param name="documentId">The ID of the document.</param>
    /// <param name="document">The contents of the document.</param>
    Task<UpdateResult> UpdateDocument(string documentId, XElement document);

    /// <summary>
    /// Updates a document with the specified version.
    /// </summary>
    /// <param name="documentId">The ID of the document.</param>
    /// <param name="version">The version of the document.</param>
    /// <param name="document">The contents of the document.</param>
    Task<UpdateResult> UpdateDocument(string documentId, Version version, XElement document);

    /// <summary>
    /// Inserts a document with the latest version.
    /// </summary>
    /// <param name="documentId">The ID of the document.</param>
    /// <param name="document">The contents of the document.</param>
    Task<UpdateResult> InsertDocument(string documentId, XElement document);

    /// <summary>
    /// Inserts a document with the specified version.
    /// </summary>
    /// <param name="documentId">The ID of the document.</param>
    /// <param name="version">The version of the document.</param>
    /// <param name="document">The contents of the document.</param>
    Task<UpdateResult> InsertDocument(string documentId, Version version, XElement document);

    /// <summary>
    /// Raised when a document has been updated.
    /// </summary>
    event DocumentUpdatedEventHandler DocumentUpdated;

    /// <summary>
    /// Adds the packages found at the given locations.
    /// </summary>
    /// <param name="packageLocations">The locations of the packages.</param>
    /// <returns>The result for each package location.</returns>
    Task<(Uri, AddPackageResult)[]> AddPackages(Uri[] packageLocations);

    /// <summary>
    /// Adds the package found at the given location.
    /// </summary>
    /// <param name="packageUri">The location of the package.</param>
    Task<AddPackageResult> AddPackage(Uri packageUri);

    /// <summary>
    /// Adds a package from a zip archive.
    /// </summary>
    /// <param name="archive">The archive containing the package.</param>
    AddPackageResult AddPackage(ZipArchive archive);

    /// <summary>
    /// Tells if a package exists in the backend.
    /// </summary>
    /// <param name="packageName">The name of the package.</param>
    /// <param name="packageVersion">The version of the package.</param>
    /// <param name="packageCategory">The category of the package.</param>
    bool HasPackage(string packageName, Version packageVersion, string packageCategory);

    /// <summary>
    /// Removes a package from the backend.
    /// </summary>
    /// <param name="packageName">The name of the package.</param>
    /// <param name="packageVersion">The version of the package.</param>
    /// <param name="packageCategory">The category of the package.</param>
    bool RemovePackage(string packageName, Version packageVersion, string packageCategory);

    /// <summary>
    /// Save a local copy of the database.
    /// </summary>
    /// <param name="databaseName">Name of the database incl. version.</param>
    /// <param name="tempFilePath">The path of the file to save to.</param>
    void SaveToFile(string databaseName, string tempFilePath);

    /// <summary>
    /// Save a local copy of the database.
    /// </summary>
    /// <param name="databaseName">Name of the database incl. version.</param>
    /// <param name="tempFilePath">The path of the file to save to.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    Task SaveToFileAsync(string databaseName, string tempFilePath, CancellationToken cancellationToken);
}
