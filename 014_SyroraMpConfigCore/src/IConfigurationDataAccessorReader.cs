using System;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Configuration data accessor reader interface.
/// </summary>
public interface IConfigurationDataAccessorReader : IConfigurationDataAccessor
{
    #region Single document retreival
    /// <summary>
    /// Retrieves a document with the latest configured version.
    /// </summary>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <exception cref="SyroraConfigurationManagerArgumentException">Thrown if the input is incorrect.</exception>
    /// <exception cref="SyroraConfigurationDocumentCorruptException">Thrown if the document does not exist.</exception>
    XElement RetrieveDocument(string documentId);

    /// <summary>
    /// Retrieves a document with the specified version.
    /// </summary>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="version">The version of the document you want to retrieve.</param>
    /// <exception cref="SyroraConfigurationManagerArgumentException">Thrown if the input is incorrect.</exception>
    XElement RetrieveDocument(string documentId, Version version);
    #endregion
    
    #region Multi document retrieval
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
    #endregion

    /// <summary>
    /// Retrieves binary data as an array.
    /// </summary>
    /// <param name="binaryId">The ID of the binary data.</param>
    byte[] RetrieveBinary(string binaryId);

    /// <summary>
    /// Retrieves binary data with a specified version as an array.
    /// </summary>
    /// <param name="binaryId">The ID of the binary data.</param>
    /// <param name="version">The version of the binary data.</param>
    byte[] RetrieveBinary(string binaryId, Version version);
}
