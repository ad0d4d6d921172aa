/*
 * Routes configuration reads to one of two readers, an SQLite-backed one and a Pcs one, chosen by
 * the accessor type fixed at construction. Every id-based lookup goes through
 * SelectConfigurationDataAccessorReaderById, which under Pcs still sends ids whose first part is
 * FSBrandPackage or FSPlatformConstants to the SQLite reader. PackageExists has no id and uses
 * only the accessor type. The wrapper keeps no other state, so its calls may come in any order.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;

public class ConfigurationDataAccessorReaderWrapper : IConfigurationDataAccessorReader, IConfigurationDataAccessor
{
    /// <summary>
    /// Fixed at construction, this value decides the routing of every call.
    /// </summary>
    private readonly DataAccessorType accessorType;
    private readonly IConfigurationDataAccessorReader sqlConfigurationDataAccessorReader;
    private readonly IConfigurationDataAccessorReader pcsConfigurationDataAccessorReader;

    public ConfigurationDataAccessorReaderWrapper(DataAccessorType accessorType, IConfigurationDataAccessorReader sqlConfigurationDataAccessorReader, IConfigurationDataAccessorReader pcsConfigurationDataAccessorReader)
    {
        this.accessorType = accessorType;
        this.sqlConfigurationDataAccessorReader = sqlConfigurationDataAccessorReader;
        this.pcsConfigurationDataAccessorReader = pcsConfigurationDataAccessorReader;
    }

    public bool DocumentExists(string documentId, Version version)
    {
        return SelectConfigurationDataAccessorReaderById(documentId)
            .DocumentExists(documentId, version);
    }

    public bool PackageExists(string packageName, string packageCategory, Version version)
    {
        // Packages have no id to inspect, so the choice rests on the accessor type alone.
        return SelectConfigurationDataAccessorReader()
            .PackageExists(packageName, packageCategory, version);
    }

    public byte[] RetrieveBinary(string binaryId)
    {
        return SelectConfigurationDataAccessorReaderById(binaryId)
            .RetrieveBinary(binaryId);
    }

    public byte[] RetrieveBinary(string binaryId, Version version)
    {
        return SelectConfigurationDataAccessorReaderById(binaryId)
            .RetrieveBinary(binaryId, version);
    }

    public XElement RetrieveDocument(string documentId)
    {
        return SelectConfigurationDataAccessorReaderById(documentId)
            .RetrieveDocument(documentId);
    }

    public XElement RetrieveDocument(string documentId, Version version)
    {
        return SelectConfigurationDataAccessorReaderById(documentId)
            .RetrieveDocument(documentId, version);
    }

    public XElement[] RetrieveDocumentCollection(string collectionId)
    {
        return SelectConfigurationDataAccessorReaderById(collectionId)
            .RetrieveDocumentCollection(collectionId);
    }

    public XElement[] RetrieveDocumentCollection(string collectionId, Version version)
    {
        return SelectConfigurationDataAccessorReaderById(collectionId)
            .RetrieveDocumentCollection(collectionId, version);
    }

    private IConfigurationDataAccessorReader SelectConfigurationDataAccessorReader()
    {
        // Unlike the id-based selector, this sends any type other than SqLite to the Pcs reader
        // instead of throwing.
        return accessorType == DataAccessorType.SqLite ? sqlConfigurationDataAccessorReader : pcsConfigurationDataAccessorReader;
    }

    private IConfigurationDataAccessorReader SelectConfigurationDataAccessorReaderById(string id)
    {
        if (accessorType == DataAccessorType.SqLite)
        {
            return sqlConfigurationDataAccessorReader;
        }

        // Any type besides SqLite and Pcs is rejected here, so id-based calls fail while
        // PackageExists still goes to the Pcs reader.
        if (accessorType != DataAccessorType.Pcs)
        {
            throw new NotSupportedException($"{accessorType} not supported.");
        }

        var parts = StringExtensions.SplitAtFirstDot(id);
        string idType = parts[0];

        // Under Pcs, an id whose first part is "FSBrandPackage" is served by the SQLite reader,
        // while any other first part, such as "Layout", goes to the Pcs reader.
        return idType switch
        {
            "FSBrandPackage" or "FSPlatformConstants" => sqlConfigurationDataAccessorReader,
            _ => pcsConfigurationDataAccessorReader
        };
    }
}
