/*
 * Extends the transactional, disposable session context with reads of sided real-ear data and
 * device setup configuration, plus a per-side get and set of a measured RECD.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface IAudiometricSessionDataContext : ISessionDataContextBase
    {
        Sideable<RealEarData> GetRealEarData();
        SetupConfiguration GetClfsAudiologicalData();
        RECD GetVerifitMeasuredRECD(StrictSide side);
        void SetVerifitMeasuredRECD(RECD recdData, StrictSide side);
    }
}
