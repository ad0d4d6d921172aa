using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Utility facade per medium session and side. Indicator calls are one-way, so the caller gets
    /// no error or completion signal from them.
    /// </summary>
    [ServiceContract]
    public interface IUtilityManagerFacade
    {
        /// <summary>
        /// Activates a visual indicator or generate beeps through the instrument's hardware components.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DemonstrateIndicator(MediumConnectionSession mediumSession, StrictSide side, string indicatorName);

        /// <summary>
        /// Activates a visual indicator through the instrument's hardware components.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StartDemonstrateVisualIndicator(MediumConnectionSession mediumSession, StrictSide side, string indicatorName);

        /// <summary>
        /// Stop the ongoing visual indicator through the instrument's hardware components.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StopDemonstrateVisualIndicator(MediumConnectionSession mediumSession, StrictSide side, string indicatorName);

        /// <summary>
        /// Resets the battery lifespans on the specified sides.
        /// </summary>
        /// <param name="mediumConnectionSession"></param>
        /// <param name="sides"></param>
        [OperationContract]
        void ResetBatteryLifespans(MediumConnectionSession mediumConnectionSession, StrictSide[] sides);

        /// <summary>
        /// continuation is an action passed in with the request.
        /// </summary>
        Task UpdateBatteryLifeSpanAndLevelsAsync(MediumConnectionSession mediumConnectionSession, StrictSide[] sides, Action continuation);

        /// <summary>
        /// Synchronous query of the mute state for one side.
        /// </summary>
        bool IsMuted(MediumConnectionSession mediumConnectionSession, StrictSide side);

        Task SetMutedAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted);
        Task SetMutedAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted, Action continuation);
        /// <summary>
        /// connectionStateForRead is the connection state passed in for reading.
        /// </summary>
        Task UnmuteAsync(string fittingSessionId, MediumConnectionSession mediumConnectionSession, InstrumentConnectionState connectionStateForRead, StrictSide side);
        void SetTinnitusMuted(MediumConnectionSession mediumConnectionSession, StrictSide side, bool muted);
    }
}
