/*
 * Creates the audiometric or general session-data context for a fitting session id; both are
 * disposable.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface ISessionDataContextFactory
    {
        IAudiometricSessionDataContext CreateAudiometricDataContext(string fittingSessionId);
        ISessionDataContext CreateDataContext(string fittingSessionId);
    }
}
