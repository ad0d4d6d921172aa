/*
 * Reports FirmwareUpgradeInProgress when the detected instrument's firmware status says an update
 * is in progress, and ends the run of checks there.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class FirmwareUpgradeInProgressConflict : IDetectionConflict
    {
        private readonly PhoenixCompleteInstrument? phoenixInstrument;

        public FirmwareUpgradeInProgressConflict(PhoenixCompleteInstrument? phoenixInstrument)
        {
            this.phoenixInstrument = phoenixInstrument;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new ConnectConflictType[] { ConnectConflictType.FirmwareUpgradeInProgress };

            // A missing instrument is treated as having no firmware update in progress.
            return phoenixInstrument?.FirmwareUpgradeStatus.IsInstrumentInFirmwareUpdateProcess() == true;
        }

        /// <summary>
        /// In the connect list, this hides the settings version, release package and serial number
        /// checks that come after it.
        /// </summary>
        public bool ShouldProceed => false;
    }
}
