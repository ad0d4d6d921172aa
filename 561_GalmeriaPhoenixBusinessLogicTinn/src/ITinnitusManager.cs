using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusManager
{
    /// <summary>
    /// The tinnitus manager of a fitting session (written from its callers in the business-tier facade).
    /// </summary>
    [ServiceContract]
    public interface ITinnitusManager
    {
        [OperationContract]
        bool IsTinnitusSupported(string fittingSessionId);

        /// <summary>
        /// Whether tinnitus settings may be configured at all (not tied to a session).
        /// </summary>
        [OperationContract]
        bool IsTinnitusConfigurable();

        [OperationContract]
        bool IsTinnitusReadOnly(string fittingSessionId);

        [OperationContract]
        bool IsTinnitusOn(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void SetTinnitusMutedState(string fittingSessionId, bool muted);

        [OperationContract]
        bool IsTinnitusMuted(string fittingSessionId);

        [OperationContract]
        bool IsTinnitusSupportedInProgram(string fittingSessionId, ProgramSlot programSlot);

        [OperationContract]
        bool IsTinnitusSupportedOnSide(string fittingSessionId, StrictSide side);

        [OperationContract]
        bool DoesAnyInstrumentSupportTinnitus(string fittingSessionId);

        /// <summary>
        /// Per side, whether the tinnitus noise of the program exceeds the safety level (at the current volume, or with
        /// the volume control at its upper limit).
        /// </summary>
        [OperationContract]
        Sideable<bool> IsSafetyLevelExceeded(string fittingSessionId, ProgramSlot programSlot, bool atMaxVolumeControl = false);

        /// <summary>
        /// Whether the sound-generator volume (FSVM) settings are read-only (not tied to a session).
        /// </summary>
        [OperationContract]
        bool IsTinnitusFSVMReadOnly();

        [OperationContract(IsOneWay = true)]
        void PerformMandatoryTinnitusAdjustment(string fittingSessionId);

        [OperationContract]
        string[] GetNatureSounds(string fittingSessionId);

        [OperationContract]
        string[] GetBroadbandSounds(string fittingSessionId);
    }
}
