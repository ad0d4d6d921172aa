using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Configuration data accessor writer interface.
/// </summary>
public interface IConfigurationDataAccessorWriter : IConfigurationDataAccessor
{
    #region Single documents

    /// <summary>
    /// Inserts a document using the latest version.
    /// </summary>
    /// <remarks>
    /// Inserting a document with a specified version will not update neither the default version or the latest version.
    /// </remarks>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="document">The contents of the document.</param>
    bool InsertDocument(string documentId, XElement document);

    /// <summary>
    /// Inserts a document using the latest version.
    /// </summary>
    /// <remarks>
    /// Inserting a document with a specified version will not update neither the default version or the latest version.
    /// </remarks>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="data">The contents of the document.</param>
    bool InsertDocument(string documentId, Stream data);

    /// <summary>
    /// Inserts a document with a specified version.
    /// </summary>
    /// <remarks>
    /// Inserting a document with a specified version will not update neither the default version or the latest version.
    /// </remarks>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="document">The contents of the document.</param>
    /// <param name="version">The version of the document to insert.</param>
    /// <returns>True if the document was successfully inserted.</returns>
    bool InsertDocument(string documentId, Version version, XElement document);

    /// <summary>
    /// Inserts a document with a specified version.
    /// </summary>
    /// <remarks>
    /// Inserting a document with a specified version will not update neither the default version or the latest version.
    /// </remarks>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="version">The version of the document to insert.</param>
    /// <param name="data">The contents of the document.</param>
    /// <returns>True if the document was successfully inserted.</returns>
    bool InsertDocument(string documentId, Version version, Stream data);

    /// <summary>
    /// Updates an existing document only if it already exists.
    /// </summary>
    /// <remarks>
    /// Use only when unit testing because this will update the default and latest version of a document.
    /// </remarks>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="document">The contents of the document.</param>
    /// <returns>True if the document was updated, false if there was no document to update.</returns>
    bool UpdateDocument(string documentId, XElement document);

    /// <summary>
    /// Updates an existing document only if it already exists.
    /// </summary>
    /// <param name="documentId">The fully qualified ID of the document.</param>
    /// <param name="version">The version of the document to update.</param>
    /// <param name="document">The contents of the document.</param>
    /// <returns>True if the document was updated, false if there was no document to update.</returns>
    bool UpdateDocument(string documentId, Version version, XElement document);
    #endregion
    
    #region Multi documents insert
    /// <summary>
    /// Inserts a collection of documents with the latest version.
    /// </summary>
    /// <remarks>
    /// Use only when unit testing because this will update the default and latest version of a document.
    /// </remarks>
    /// <param name="collectionId">The ID of the document containing a collection.</param>
    /// <param name="documents">The contents of the documents.</param>
    bool InsertDocumentCollection(string collectionId, IEnumerable<XElement> documents);

    /// <summary>
    /// Inserts a collection of documents with the latest version.
    /// </summary>
    /// <remarks>
    /// Use only when unit testing because this will update the default and latest version of a document.
    /// </remarks>
    /// <param name="collectionId">The ID of the document containing a collection.</param>
    /// <param name="streams">The contents of the documents.</param>
    bool InsertDocumentCollection(string collectionId, IEnumerable<Stream> streams);

    /// <summary>
    /// Inserts a collection of documents with the specified version.
    /// </summary>
    /// <param name="collectionId">The ID of the document containing a collection.</param>
    /// <param name="version">The version of the document to insert.</param>
    /// <param name="documents">The contents of the document.</param>
    bool InsertDocumentCollection(string collectionId, Version version, IEnumerable<XElement> documents);
    
    /// <summary>
    /// Inserts a collection of documents with the specified version.
    /// </summary>
    /// <param name="collectionId">The ID of the document containing a collection.</param>
    /// <param name="version">The version of the document to insert.</param>
    /// <param name="streams">The contents of the documents.</param>
    bool InsertDocumentCollection(string collectionId, Version version, IEnumerable<Stream> streams);
    #endregion
    
    #region 'Blob' Binaries
    /// <summary>
    /// Inserts binary data with the latest version.
    /// </summary>
    /// <remarks>
    /// Use only when unit testing because this will update the default and latest version of a document.
    /// </remarks>
    /// <param name="binaryId">The ID of the binary data.</param>
    /// <param name="binary">The raw data to insert.</param>
    bool InsertBinary(string binaryId, byte[] binary);

    /// <summary>
    /// Inserts binary data with the specified version.
    /// </summary>
    /// <param name="binaryId">The ID of the binary data.</param>
    /// <param name="version">The version of the binary data.</param>
    /// <param name="binary">The raw data to insert.</param>
    bool InsertBinary(string binaryId, Version version, byte[] binary);
    #endregion

    #region Package handling
    /// <summary>
    /// Removes a package from the data store.
    /// </summary>
    /// <remarks>
    /// The term 'package' refers to a document collection of source documents that are located in the same package element.
    /// </remarks>
    /// <param name="packageName">The name of the package.</param>
    /// <param name="packageCategory">The category of the package (i.e., Interactive, NonInteractive, Hardware, PortfolioTemplate or StandardParameter).</param>
    /// <param name="version">The version of the package.</param>
    /// <returns>True if the package was successfully removed. False otherwise.</returns>
    bool RemovePackage(string packageName, string packageCategory, Version version);

    /// <summary>
    /// Begins a package transaction.
    /// </summary>
    /// <remarks>
    /// Transactions are used to add packages to the configuration data store.
    /// A transaction ensures that only fully inserted packages are visible for the accessors
    /// when querying documents, collections, binaries etc.
    /// A transaction can also be rolled back before being ended to remove all documents
    /// added to the configuration data store.
    /// </remarks>
    /// <param name="packageName">The name of the package that is about to be inserted.</param>
    /// <param name="packageCategory">The package category of the package (i.e., Interactive, NonInteractive, Hardware, PortfolioTemplate or StandardParameter).</param>
    /// <param name="packageVersion">The version of the package.</param>
    /// <returns>True if the transaction is initiated, false if the timeout was reached.</returns>
    bool BeginPackage(string packageName, string packageCategory, Version packageVersion);

    /// <summary>
    /// Ends a package transaction.
    /// </summary>
    /// <param name="packageName">The name of the package.</param>
    /// <param name="packageCategory">The category of the package.</param>
    /// <param name="packageVersion">The version of the package.</param>
    /// <remarks>
    /// Ending a transaction will make the added documents visible for all readers.
    /// </remarks>
    /// <exception cref="BackendSDK.Exceptions.SyroraConfigurationManagerException">Thrown when the package is not locked for the current reader.</exception>
    void EndPackage(string packageName, string packageCategory, Version packageVersion);

    /// <summary>
    /// Rolls back a package transaction.
    /// </summary>
    /// <remarks>
    /// Rolling back a transaction will delete all documents added since 'BeginPackage'. However, calling 'EndPackage' afterwards
    /// will still be invalid, because one must release the lock held.
    /// </remarks>
    /// <param name="packageName">The name of the package.</param>
    /// <param name="packageCategory">The category of the package.</param>
    /// <param name="packageVersion">The version of the package.</param>
    /// <exception cref="BackendSDK.Exceptions.SyroraConfigurationManagerException">Thrown when the package is not locked for the current reader.</exception>
    void RollbackPackage(string packageName, string packageCategory, Version packageVersion);
    #endregion

    #region Transaction handling
    /// <summary>
    /// Tells the writer to begin a transaction on the data store.
    /// </summary>
    /// <remarks>
    /// Every writer must call exactly one <c>CommitTransaction</c> or exactly one
    /// <c>AbortTransaction</c> for each transaction that is begun. If the call to
    /// <c>CommitTransaction</c> or <c>AbortTransaction</c> is skipped due to an
    /// exception, the next call of this method will be converted to either
    /// <c>CommitTransaction</c> or <c>AbortTransaction</c>, depending on the
    /// state of the transaction, and then continue with starting the actual
    /// transaction. Thus calling this method repeatetly in a row will result in
    /// either a single transaction or no transaction at all, without caring
    /// about how many calls has been made. Obviously this will make nested
    /// transactions less evident in the actual code which might be taken as
    /// either a blessing or a curse, it ain't health food to mess with the depths
    /// of database handling mechanisms...
    /// </remarks>
    /// <param name="elementId">The ID of the element you are manipulating.</param>
    /// <returns>A transaction scope object to pass to <c>CommitTransaction</c> or
    /// <c>AbortTransaction</c>. Or null if nothing more should be done in this transaction context.</returns>
    ITransactionScope BeginTransaction(string elementId);

    /// <summary>
    /// Commits the transaction scope begun by <c>BeginTransaction</c>.
    /// </summary>
    /// <param name="transactionScope">The result of the preceding call of <c>BeginTransaction</c>.</param>
    void CommitTransaction(ITransactionScope transactionScope);

    /// <summary>
    /// Aborts the transaction scope begun by <c>BeginTransaction</c>.
    /// </summary>
    /// <param name="transactionScope">The result of the preceding call of <c>BeginTransaction</c>.</param>
    void AbortTransaction(ITransactionScope transactionScope);
    #endregion

    /// <summary>
    /// Save a local copy of the database.
    /// </summary>
    /// <param name="databaseName">Name of the database incl. version.</param>
    void SaveToFile(string databaseName, string tempFilePath);

    /// <summary>
    /// Save a local copy of the database.
    /// </summary>
    /// <param name="databaseName">Name of the database incl. version.</param>
    /// <param name="tempFilePath">The path of the file to save to.</param>
    /// <param name="cancellationToken">Cancellation token passed to blob storage.</param>
    Task SaveToFileAsync(string databaseName, string tempFilePath, CancellationToken cancellationToken = default);
}
