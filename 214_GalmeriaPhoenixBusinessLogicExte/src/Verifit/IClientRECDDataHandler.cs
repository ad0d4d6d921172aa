/*
 * Reads a fitting session's sided client RECD data and queries an audiometric context.
 * UpdateClientRECD needs that context, which
 * ISessionDataContextFactory.CreateAudiometricDataContext builds from a fitting session id.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface IClientRECDDataHandler
    {
        Sideable<ClientRECDData> GetClientRECDData(string fittingSessionId);
        void UpdateClientRECD(string fittingSessionId, RECDSource currentRECDSource, IAudiometricSessionDataContext audiometricContext);
        bool HasFittingSoftwareMeasuredRECD(IAudiometricSessionDataContext audiometricContext);
        bool HasVerifitMeasuredRECD(IAudiometricSessionDataContext audiometricContext);
    }
}
