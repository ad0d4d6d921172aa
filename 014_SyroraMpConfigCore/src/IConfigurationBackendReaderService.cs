using System;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Implments a reader for the backend. Further implementation allows Phoenix Config to be compatible
/// with PCS.
/// </summary>
public interface IConfigurationBackendReaderService 
{
    /// <summary>
    /// Retrieves a configuration document from the backend beased on 
    /// it's attributes (string).
    /// </summary>
    /// <param name="documentId">Identifier of the object to retrieve.</param>
    /// <returns>A <see cref="XElement"/> representing the document retrieved.</returns>
    /// <exception cref="ArgumentNullException">Thrown when any parameter is null.</exception>
    XElement RetrieveDocument(string documentId);

    /// <summary>
    /// Retrieves a configuration document from the backend with the specified version.
    /// </summary>
    /// <param name="documentId">Identifier of the object to retrieve.</param>
    /// <param name="version">The version of the document to retrieve.</param>
    /// <returns>A <see cref="XElement"/> representing the document retrieved.</returns>
    XElement RetrieveDocument(string documentId, Version version);

    /// <summary>
    /// Retrieves a collection of documents with the latest version.
    /// </summary>
    /// <param name="collectionId">The ID of the document containing a collection.</param>
    XElement[] RetrieveDocumentCollection(string collectionId);

    /// <summary>
    /// Retrieves a collection of documents with the specified version.
    /// </summary>
    /// <param name="collectionId">The ID of the document containing a collection.</param>
    /// <param name="version">The version of the documents.</param>
    XElement[] RetrieveDocumentCollection(string collectionId, Version version);

    /// <summary>
    /// Retrieves a configuration document from the backend based upon its attributes (string).
    /// </summary>
    /// <param name="documentId">The unique identifier of the document.</param>
    /// <param name="version">The version of the document to retrieve.</param>
    /// <returns>The requested document to retrieve.</returns>
    /// <exception cref="ArgumentException">
    /// Thrown when documentId is an empty string
    /// or version is less than 0.0.0.0.
    /// </exception>
    /// <exception cref="ArgumentNullException">
    /// Thrown when documentId or version is null.
    /// </exception>
    /// <exception cref="SyroraConfigurationManagerException">
    /// Thrown when the document requested is not 
    /// found in production.
    /// </exception>
    XElement TryRetrieveDocument(string documentId, Version version = null);
    
    /// <summary>
    /// Retrieves a blob / binary element from the backend.
    /// </summary>
    /// <param name="binaryId">The id of the binary element</param>
    /// <returns>A byte array of the retrieved binary</returns>
    public byte[] RetrieveBinary(string binaryId);

    /// <summary>
    /// Retrieves a blob / binary element from the backend with the given version
    /// </summary>
    /// <param name="binaryId">The id of the binary element</param>
    /// <param name="version">The version of the binary element</param>
    /// <returns>A byte array of the retrieved binary</returns>
    public byte[] RetrieveBinary(string binaryId, Version version);
}
