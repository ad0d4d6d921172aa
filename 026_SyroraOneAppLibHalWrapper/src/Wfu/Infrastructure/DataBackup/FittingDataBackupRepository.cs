/*
 * Saves a hearing instrument's device data before an update and writes it back afterwards, under a
 * key built from serial number and update token. A backup builds a HIPC configuration from the
 * instrument's HIID raw data and reads the device data through the fitting manager. It then keeps
 * the object in an in-memory cache and a serialized copy in secure storage. Retrieval and the
 * presence check both go through RestoreFittingDataAsync, which tries the cache first, falls back
 * to storage and refills the cache. Removal clears both layers under the same key.
 */
using Syrora.MpConfig;
using Syrora.MpHal.FittingManager;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.InternalFramework.MemoryCache;
using Syrora.OneApp.Lib.Storage.Contracts.SecureStorage;
using InvalidOperationException = System.InvalidOperationException;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;

internal sealed class FittingDataBackupRepository : IFittingDataBackupRepositoryInternal, IFittingDataBackupRepository
{
    /// <summary>
    /// Prefix shared by every storage and cache key this class builds.
    /// </summary>
    private const string FittingDataKey = "FITTING_DATA";
    private readonly IFittingManager _fittingManager;
    private readonly IQueryHipcModel _queryHipcModel;
    private readonly ISecureStorageWrapper _secureStorageWrapper;
    private readonly IFittingDataSerializer _fittingDataSerializer;
    private readonly IAppLogger<FittingDataBackupRepository> _logger;
    /// <summary>
    /// Holds deserialized backups per key, so restores in the same process skip the storage read
    /// and deserialization. It uses the same keys as secure storage.
    /// </summary>
    private readonly MemoryCache<DeviceData>                 _fittingDataBackupCache = new();

    public FittingDataBackupRepository( IFittingManager fittingManager, IQueryHipcModel queryHipcModel, ISecureStorageWrapper secureStorageWrapper,
                                        IFittingDataSerializer fittingDataSerializer, IAppLogger<FittingDataBackupRepository> logger )
    {
        _fittingManager = fittingManager;
        _queryHipcModel = queryHipcModel;
        _secureStorageWrapper = secureStorageWrapper;
        _fittingDataSerializer = fittingDataSerializer;
        _logger = logger;
    }

    /// <summary>
    /// GetHipcConfiguration runs first and throws ArgumentException when no configuration is
    /// detected, so nothing is read from the device or stored in that case.
    /// </summary>
    public async Task BackupFittingDataAsync( IHearingInstrument hearingInstrument, string sessionId, Guid updateToken )
    {
        string port = hearingInstrument.Port;
        string serialNumber = hearingInstrument.IdentificationData.SerialNumber;
        IReadOnlyDictionary<string, object> parameters = GetHipcConfiguration( hearingInstrument );
        DeviceData dataBackup = await _fittingManager.GetDeviceDataAsync( sessionId: sessionId, port: port, hipcConfiguration: parameters );
        await StoreFittingData( updateToken, serialNumber, dataBackup );
    }

    /// <summary>
    /// Throws InvalidOperationException from RestoreFittingDataAsync when nothing is stored or the
    /// stored text can't be deserialized, before anything is written to the device.
    /// </summary>
    public async Task RetrieveFittingDataBackupAsync( IHearingInstrument hearingInstrument, string sessionId, Guid updateToken )
    {
        string port = hearingInstrument.Port;
        string serialNumber = hearingInstrument.IdentificationData.SerialNumber;

        DeviceData fittingData = await RestoreFittingDataAsync( serialNumber, updateToken );
        await _fittingManager.SetDeviceDataAsync( sessionId, port, fittingData );
    }

    /// <summary>
    /// Any exception, including a storage failure, is reported as false. A successful storage load
    /// also fills the cache as a side effect.
    /// </summary>
    public async Task<bool> HasStoredFittingData( string serialNumber, Guid updateToken )
    {
        try
        {
            _logger.LogOperationStarted();
            await RestoreFittingDataAsync( serialNumber, updateToken );
            _logger.LogOperationSucceeded( $"Fitting data is stored for hi with token {updateToken}" );
            return true;
        }
        catch( Exception e )
        {
            _logger.LogOperationFailed( e );
            return false;
        }
    }

    /// <summary>
    /// A null token is formatted as an empty string, giving a key such as "FITTING_DATA_123_".
    /// </summary>
    public bool TryRemoveFittingDataBackup( string serialNumber, Guid? updateToken )
    {
        _logger.LogOperationStarted();
        string key = GetFittingDataKey( serialNumber, updateToken );
        bool cacheCleared = _fittingDataBackupCache.TryRemoveValue( key );
        bool storageCleared = _secureStorageWrapper.RemoveValue( key );
        _logger.LogOperationEnded( $"Clearing fitting data finished, storage cleared: {storageCleared} cache cleared: {cacheCleared}" );
        // The result is true only when both layers reported a removal. An entry that was in
        // storage but never cached is removed and still yields false.
        return storageCleared && cacheCleared;
    }

    /// <summary>
    /// Serializing comes first, so a serializer exception leaves both the cache and storage
    /// untouched. The cache is updated before the storage write has completed.
    /// </summary>
    private Task StoreFittingData( Guid updateToken, string serialNumber, DeviceData dataBackup )
    {
        string serializedFittingData = _fittingDataSerializer.Serialize( dataBackup );
        string key = GetFittingDataKey( serialNumber, updateToken );
        _fittingDataBackupCache.AddOrUpdate( key, dataBackup );
        return _secureStorageWrapper.SetValueAsync( key, serializedFittingData );
    }

    private async Task<DeviceData> RestoreFittingDataAsync( string serialNumber, Guid updateToken )
    {
        string key = GetFittingDataKey( serialNumber, updateToken );
        // A cache hit returns the cached object itself and never touches storage.
        if( _fittingDataBackupCache.TryGetValue( key, out DeviceData backupData ) ) return backupData;

        string serializedFittingData = await _secureStorageWrapper.GetValueAsync( key );
        // Both a null and an empty stored value count as no backup.
        if( string.IsNullOrEmpty( serializedFittingData ) ) throw new InvalidOperationException( "No FittingData backup found" );

        DeviceData? deserializeFittingData = _fittingDataSerializer.Deserialize( serializedFittingData );
        if( deserializeFittingData is null ) throw new InvalidOperationException( "FittingData couldn't be deserialized." );

        // Caching here lets later restores for the same key skip storage.
        _fittingDataBackupCache.AddOrUpdate( key, deserializeFittingData );
        return deserializeFittingData;
    }

    /// <summary>
    /// For serial "123" and a token, this gives "FITTING_DATA_123_" followed by the Guid in its
    /// default hyphenated form.
    /// </summary>
    private static string GetFittingDataKey( string serialNumber, Guid? updateToken ) => $"{FittingDataKey}_{serialNumber}_{updateToken}";

    private IReadOnlyDictionary<string, object> GetHipcConfiguration( IHearingInstrument hi )
    {
        // Only raw entries whose key begins with "HIID." are passed to the configuration model,
        // and all others are dropped.
        Dictionary<string, object> hiidProperties = hi.RawHiData.Where( kvp => kvp.Key.StartsWith( "HIID." ) ).ToDictionary( kvp => kvp.Key, kvp => kvp.Value );
        HiidConfiguration hiidConfig = new HiidConfiguration { Properties = hiidProperties, HiidVersion = hi.Version };
        // A null DetectedConfiguration means the HIID properties matched no configuration, which
        // is turned into an ArgumentException.
        HearingDeviceConfiguration? hearingDeviceConfiguration = _queryHipcModel.CreateBrandedInstrumentFromHiidConfiguration( hiidConfig ).DetectedConfiguration;
        if( hearingDeviceConfiguration == null )
            throw new ArgumentException( "No HipcConfiguration returned from config for the HIID of the given PhoenixInstrument.\n" +
                                         "Do properties conform to a valid configuration, and are they correctly EIM-VM aligned?\n" +
                                         "Look into HipcModelService.ConvertHardwarePlatformProperties for details." );

        return AddMissingProperties( hearingDeviceConfiguration.Properties );
    }

    /// <summary>
    /// Returns a copy of the configuration with defaults for vent and tubing added only where those
    /// keys are absent. Existing values are kept. For example, input with only "HIPC.Vent" set
    /// gains "HIPC.Tubing" = "HIPC.Tubing.None".
    /// </summary>
    private IReadOnlyDictionary<string, object> AddMissingProperties( IReadOnlyDictionary<string, object> hipcConfiguration )
    {
        Dictionary<string, object> missedNotNullConfigProperties = new Dictionary<string, object>
                                                                   {
                                                                       { "HIPC.Vent", "HIPC.Vent.None" },
                                                                       { "HIPC.Tubing", "HIPC.Tubing.None" }
                                                                   };

        // The input is read-only, so defaults are added to a mutable copy.
        Dictionary<string, object> properties = hipcConfiguration.ToDictionary( prop => prop.Key, prop => prop.Value );
        foreach( KeyValuePair<string, object> prop in missedNotNullConfigProperties.Where( prop => !hipcConfiguration.ContainsKey( prop.Key ) ) )
            properties[prop.Key] = prop.Value;

        return properties;
    }
}
