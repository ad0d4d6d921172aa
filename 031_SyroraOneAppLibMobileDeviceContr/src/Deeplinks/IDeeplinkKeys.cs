namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplinks;

/// <summary>
/// Key names used to read values out of a deep link payload.
/// </summary>
public interface IDeeplinkKeys
{
    /// <summary>
    ///     Id key for deeplink.
    /// </summary>
    string IdKey { get; }

    /// <summary>
    ///     LoggingType key for deeplink.
    /// </summary>
    string LoggingTypeKey { get; }

    /// <summary>
    ///     Action key for deeplink.
    /// </summary>
    public string ActionKey { get; }
}
