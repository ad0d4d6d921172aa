using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeManager
{
    /// <summary>
    /// The represcribe manager of a fitting session (written from its callers: 174 ReprescriptionHelperBase, 179 AcousticsViewModel).
    /// </summary>
    [ServiceContract]
    public interface IReprescribeManager
    {
        /// <summary>
        /// Represcribes all programs of the given sides for the cause.
        /// </summary>
        [OperationContract]
        void Represcribe(string fittingSessionId, ReprescriptionCause represcriptionCause, StrictSide[] sides, ReprescriptionOptions options);

        /// <summary>
        /// Represcribes the given programs of each side for the cause.
        /// </summary>
        [OperationContract]
        void ReprescribePrograms(string fittingSessionId, ReprescriptionCause represcriptionCause, Sideable<ProgramSlot[]> programs, ReprescriptionOptions options);

        /// <summary>
        /// Represcribes the gain of the given programs of the sides: based on P1 (P1's fine-tuning carried over to the
        /// programs) or prescribed anew with the side's options.
        /// </summary>
        [OperationContract]
        void ReprescribeGainForProgramSlots(string fittingSessionId, StrictSide[] sides, Sideable<ProgramSlot[]> programSlots,
            Sideable<ReprescriptionOptions> options, bool isReprescriptionBasedOnP1);
    }
}
