namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

/// <summary>
/// Takes care of checking if the given service is supported by the hearing instrument.
/// This can change overtime (firmware change).
/// If a service is not supported, then the wrapper will never get the necessary callback.
/// </summary>
public interface IUtlSupportController
{
    /// <summary>
    /// Checks if the service is supported.
    /// This can change overtime (firmware change).
    /// </summary>
    /// <param name="serviceName">Service to check</param>
    bool ServiceSupported(string serviceName);

    /// <summary>
    /// Check if the service is supported by the hearing instrument and has a minimal supported version.
    /// This can change overtime (incl version).
    /// </summary>
    /// <param name="serviceName"></param>
    /// <param name="minimalVersion"></param>
    bool ServiceSupported(string serviceName, Version minimalVersion);
}
