using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;

/// <summary>
///     Not all HIs have private tokens, but when they do, an HI cannot be updated without it being set, but
///     so long as it's set, MPHAL always provides it. Ref. MPHAL architects.
/// </summary>
public sealed class WfuPrivateTokenStorage : IPrivateTokenStorage
{
    private        const           string              WfuPrivateTokenStorageKey = "WfuPrivateTokenStorage";
    private readonly IPreferencesWrapper _preferencesWrapper;

    public WfuPrivateTokenStorage( IPreferencesWrapper preferencesWrapper )
    {
        _preferencesWrapper = preferencesWrapper;
    }

    public bool TryGetToken( int serialNumber, out int token, out long timestamp )
    {
        // IPrivateTokenStorage implementation note: If no token is found for either tokenKey or timestampKey, then the other key value
        // must be ignored and the method must return false. This is to prevent the token to be used if one of the values doesn't
        // exist or has been deleted.
        token = _preferencesWrapper.Get( TokenKey( serialNumber ), 0 );
        timestamp = _preferencesWrapper.Get( TimestampKey( serialNumber ), 0L );
        // Zero stands for "missing" for both values, so a token or timestamp that really is 0 is
        // reported as absent.
        return token != 0 && timestamp != 0L;
    }

    public void RemoveToken( int serialNumber )
    {
        // Both keys are removed so that TryGetToken returns false afterwards.
        _preferencesWrapper.RemoveKey( TokenKey( serialNumber ) );
        _preferencesWrapper.RemoveKey( TimestampKey( serialNumber ) );
    }

    public void AddToken( int serialNumber, int token, long timestamp )
    {
        _preferencesWrapper.Set( TokenKey( serialNumber ), token );
        _preferencesWrapper.Set( TimestampKey( serialNumber ), timestamp );
    }

    public bool TryProlongToken( int serialNumber, long timestamp )
    {
        // Only the timestamp is refreshed. Without a token key nothing is written and false is
        // returned.
        if( !_preferencesWrapper.HasKey( TokenKey( serialNumber ) ) ) return false;

        _preferencesWrapper.Set( TimestampKey( serialNumber ), timestamp );
        return true;
    }

    /// <summary>
    /// For serial 42 the keys are "WfuPrivateTokenStoragetoken42" and
    /// "WfuPrivateTokenStoragetimestamp42".
    /// </summary>
    internal static string TokenKey( int serialNumber ) => WfuPrivateTokenStorageKey + "token" + serialNumber;
    internal static string TimestampKey( int serialNumber ) => WfuPrivateTokenStorageKey + "timestamp" + serialNumber;
}
