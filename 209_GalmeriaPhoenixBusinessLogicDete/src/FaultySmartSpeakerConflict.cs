/*
 * Reports FaultySmartSpeaker when the detected instrument has smart speaker module data whose
 * state is Faulty. A missing instrument or missing module data counts as no fault.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class FaultySmartSpeakerConflict : IDetectionConflict
    {
        private readonly PhoenixCompleteInstrument? phoenixInstrument;

        public FaultySmartSpeakerConflict(PhoenixCompleteInstrument? phoenixInstrument)
        {
            this.phoenixInstrument = phoenixInstrument;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new ConnectConflictType[]
                { ConnectConflictType.FaultySmartSpeaker };
            return HasFaultySmartSpeaker();
        }

        private bool HasFaultySmartSpeaker()
        {
            if (phoenixInstrument == null)
            {
                return false;
            }

            var smartSpeakerModuleStatus = phoenixInstrument.SmartSpeakerModuleData;

            if (smartSpeakerModuleStatus == null)
            {
                return false;
            }

            if (smartSpeakerModuleStatus.State == SmartSpeakerState.Faulty)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Because this is false, DiscoverConflicts returns right after this check's conflict is
        /// added.
        /// </summary>
        public bool ShouldProceed => false;
    }
}
