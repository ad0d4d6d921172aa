/*
 * Holds the SQL text used against each configuration database. It covers lookups and updates of
 * documents, document collections and binaries, package rows, package deletion and schema
 * creation. Parameters are bound by name, such as @documentId and @version. Most lookups come in
 * two forms: one matches a given Version and one matches rows whose Version is null, because an
 * equality test never matches null in SQL.
 */
using Microsoft.Data.Sqlite;

namespace Syrora.MpConfig.Core;

public static class DatabaseScripts
{
    /// <summary>
    /// Rows with a null Version are the unversioned entries. The accessor passes versions as
    /// two-part text, so Version 2.0.3 is matched as "2.0".
    /// </summary>
    public const string IdQuery = "select doc_id from Documents where DocumentId=@documentId and Version is null";
    public const string IdQueryWithVersion = "select doc_id from Documents where DocumentId=@documentId and Version=@version";

    public const string DocumentQuery = "select Document from Documents where DocumentId=@documentId and Version is null";
    public const string DocumentQueryWithVersion = "select Document from Documents where DocumentId=@documentId and Version=@version";

    /// <summary>
    /// Unlike the two queries below, this one has no condition on Version, so it returns the
    /// collection's documents at every version.
    /// </summary>
    public const string DocumentCollectionQueryBase = "select d.Document, d.DocumentId from Documents d join DocumentCollections dc on d.dc_id=dc.dc_id where dc.CollectionId=@collectionId";
    public const string DocumentCollectionQuery = "select d.Document, d.DocumentId from Documents d join DocumentCollections dc on d.dc_id=dc.dc_id where dc.CollectionId=@collectionId and d.Version is null";
    public const string DocumentCollectionQueryWithVersion = "select d.Document, d.DocumentId from Documents d join DocumentCollections dc on d.dc_id=dc.dc_id where dc.CollectionId=@collectionId and d.Version=@version";

    public const string DocumentCollectionIdQuery = "select dc_id from DocumentCollections where CollectionId=@collectionId and Version is null";
    public const string DocumentCollectionIdQueryWithVersion = "select dc_id from DocumentCollections where CollectionId=@collectionId and Version=@version";
        
    public const string UpdateDocumentQuery = "update Documents set Document=@document where DocumentId=@documentId and Version is null";
    public const string UpdateDocumentQueryWithVersion = "update Documents set Document=@document where DocumentId=@documentId and version=@version";
        
    /// <summary>
    /// Both inserts set pkg_id, which links the row to a Packages row so that the package delete
    /// scripts can remove it.
    /// </summary>
    public const string InsertDocumentQuery = "insert into Documents (DocumentId, Version, Document, dc_id, pkg_id) values (@documentId, @version, @document, @dc_id, @pkg_id)";
    public const string InsertDocumentCollectionQuery = "insert into DocumentCollections (CollectionId, Version, pkg_id) values (@collectionId, @version, @pkg_id)";
        
    public const string BinaryIdQuery = "select bin_id from Binaries where BinaryId=@binaryId and Version is null";
    public const string BinaryIdQueryWithVersion = "select bin_id from Binaries where BinaryId=@binaryId and Version=@version";

    public const string BinaryQuery = "select binary from Binaries where BinaryId=@binaryId and Version is null";
    public const string BinaryQueryWithVersion = "select binary from Binaries where BinaryId=@binaryId and Version=@version";
        
    public const string InsertBinaryQuery = "insert into Binaries (BinaryId, Version, Binary, pkg_id) values (@binaryId, @version, @binary, @pkg_id)";

    public const string PackageIdQuery = "select pkg_id from Packages where PackageName=@packageName and Version=@version";
    public const string PackageIdQueryWithoutVersion = "select pkg_id from Packages where PackageName=@packageName and Version is null";
    /// <summary>
    /// No pkg_id is given; in SQLite an integer primary key column takes a new rowid value
    /// automatically on insert.
    /// </summary>
    public const string InsertPackageEntry = "insert into Packages(PackageName, Version) values (@packageName, @version)";

    /// <summary>
    /// Rows that point at a package are deleted first: Documents before the DocumentCollections
    /// they reference, and Packages last.
    /// </summary>
    public static readonly string[] DeletePackageScripts =
    {
        "delete from Documents where pkg_id=@pkg_id",
        "delete from DocumentCollections where pkg_id=@pkg_id",
        "delete from Binaries where pkg_id=@pkg_id",
        "delete from Packages where pkg_id=@pkg_id"
    };

    /// <summary>
    /// Packages is created first, then the tables with foreign keys to it. Documents comes after
    /// DocumentCollections, which it references by dc_id. In each table the integer primary key is
    /// filled automatically on insert.
    /// </summary>
    public static readonly string[] CreateDatabaseScript = {
        @"create table [Packages] (
                [pkg_id] integer primary key,
                [PackageName] nvarchar(255) not null,
                [Version] nvarchar(50) null
            )",
        @"create table [DocumentCollections] (
              [dc_id] integer primary key,
              [pkg_id] integer null,
              [CollectionId] nvarchar(255) not null,
              [Version] nvarchar(50) null,

              foreign key ([pkg_id]) references [Packages] ([pkg_id]) on delete no action on update no action
            )",
        @"create table [Documents] (
              [doc_id] integer primary key,
              [dc_id] integer null,
              [pkg_id] integer null,
              [DocumentId] nvarchar(255) not null,
              [Version] nvarchar(50) null,
              [Document] image not null,

              foreign key ([dc_id]) references [DocumentCollections] ([dc_id]) on delete no action on update no action,
              foreign key ([pkg_id]) references [Packages] ([pkg_id]) on delete no action on update no action
            )",
        @"create table [Binaries] (
              [bin_id] integer primary key,
              [BinaryId] nvarchar(255) not null,
              [pkg_id] integer null,
              [Version] nvarchar(50) null,
              [Binary] image not null,

              foreign key ([pkg_id]) references [Packages] ([pkg_id]) on delete no action on update no action
            )",
    };
}
