/*
 * Resolves installed service contracts from an XML document fetched through DocumentRetrieval and
 * cached on first access. Each Service element, with its hex Id attribute, contributes one entry
 * per Version child to a lookup keyed by service id. A second map from service name to id is built
 * from that lookup on demand. Both caches are dropped whenever the installed-contracts document
 * reports an update, so the next access rebuilds them. Callers can list contracts, check whether a
 * major.minor version is installed, translate between names and ids, or pick the best compatible
 * contract and load its XML config.
 */
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig;

[Export(typeof(UtlServiceContractsResolver), IsSingleton = true)]
public class UtlServiceContractsResolver
{
    private readonly DocumentRetrieval                                 documentRetrieval;
    /// <summary>
    /// Null until first read and again after the installed-contracts document changes. A missing
    /// key in the lookup yields an empty sequence, not an exception.
    /// </summary>
    private          ILookup<uint, UtlServiceIdentification>?          availableUtlServiceContractsCache;
    private          Dictionary<string, uint>?                         serviceIds;

    internal ILookup<uint, UtlServiceIdentification> AvailableUtlServiceContracts
    {
        get
        {
            if( availableUtlServiceContractsCache == null )
            {
                // Fills the cache in place, so the non-null assertion on the return line holds
                // after this call.
                SetAvailableUtlServiceContractsCache( documentRetrieval.RetrieveInstalledUtlServiceContracts() );
            }

            return availableUtlServiceContractsCache!;
        }
    }

    /// <summary>
    /// Takes the name of the first contract in each id group. If two ids share that name,
    /// ToDictionary throws on the duplicate key.
    /// </summary>
    private Dictionary<string, uint> ServiceIds
        => serviceIds ??= AvailableUtlServiceContracts.ToDictionary( x => x.First().ServiceName, x => x.Key );

    [ImportingConstructor]
    public UtlServiceContractsResolver( DocumentRetrieval configuration )
    {
        documentRetrieval                =  configuration;
        documentRetrieval.DocumentUpdated += ( documentId, _, _ ) =>
                                             {
                                                 // Only this document id clears the caches. Updates
                                                 // to other documents leave them intact.
                                                 if( string.Equals( documentId, "UtlServiceContracts.InstalledContracts" ) )
                                                 {
                                                     availableUtlServiceContractsCache = null;
                                                     serviceIds                        = null;
                                                 }
                                             };
    }

    /// <summary>
    ///     Resolves a best available UtlServiceContract that supports some hardware version.
    /// </summary>
    /// <returns>A tuple of XElement and UtlServiceIdentification. XElement is null if no UtlServiceContract found, otherwise it's the XML config</returns>
    public (UtlServiceIdentification serviceContract, XElement? config) ResolveCompatibleUtlServiceContract( uint? serviceId, string? serviceName, Version version )
    {
        // Captures the caller's name and id before the name lookup, so a failed result echoes the
        // inputs unchanged.
        UtlServiceIdentification result = new() { ServiceName = serviceName, ServiceId = serviceId };
        serviceId ??= GetServiceUid( serviceName );

        if( !serviceId.HasValue )
        {
            return ( result, null );
        }

        var availableContracts = AvailableUtlServiceContracts[serviceId.Value];
        if( !availableContracts.Any() )
        {
            return ( result, null );
        }

        // Keeps the highest version with the same major and a minor no greater than requested. For
        // example, asking for 2.3 with 2.1, 2.4 and 3.0 installed selects 2.1: 2.4's minor is too
        // high and 3.0's major differs.
        var serviceContract = availableContracts.Aggregate( null as UtlServiceIdentification,
                                                            ( agg, next ) => (next.Version.Major == version.Major) &&
                                                                             (next.Version.Minor <= version.Minor) &&
                                                                             (agg == null || next.Version >= agg.Version) ? next : agg );
        if( serviceContract == null )
        {
            // No compatible version exists, but the service is known, so the result is filled in
            // with its stored name.
            result.ServiceName = availableContracts.First().ServiceName;
            return ( result, null );
        }

        // The config is loaded only for the chosen name and version.
        var utlServiceContract = documentRetrieval.RetrieveUtlServiceContract( serviceContract.ServiceName, serviceContract.Version );
        return ( serviceContract, utlServiceContract );
    }

    public UtlServiceIdentification[] ResolveInstalledUtlServiceContracts()
        => AvailableUtlServiceContracts.SelectMany( x => x ).ToArray();

    public bool IsUtlServiceContractInstalled( uint uid, Version version )
        => AvailableUtlServiceContracts[uid].Any( x => x.Version.MajorMinorEquals( version ) );

    public string? GetServiceName( uint uid )
        => AvailableUtlServiceContracts[uid].FirstOrDefault()?.ServiceName;

    public uint? GetServiceUid( string? serviceName )
        => ServiceIds.TryGetValue( serviceName!, out var uid ) ? uid : default( uint? );

    private void SetAvailableUtlServiceContractsCache( XElement doc )
    {
        availableUtlServiceContractsCache = doc.Elements( "Service" )
                                               .SelectMany( service => service.Elements( "Version" )
                                                                              .Select( serviceVersion => new UtlServiceIdentification
                                                                                                         {
                                                                                                             ServiceName = service.Attribute( "Name" )!.Value,
                                                                                                             ServiceId   = Convert.ToUInt32( service.Attribute( "Id" )!.Value, 16 ),
                                                                                                             Version     = new Version( serviceVersion.Value )
                                                                                                         } ) )
                                               .ToLookup( key => key.ServiceId!.Value, value => value );
    }
}
