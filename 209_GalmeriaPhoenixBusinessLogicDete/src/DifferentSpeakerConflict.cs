/*
 * Reports DifferentSpeaker when the instrument selected for a side has a removable speaker whose
 * fitting level differs from the detected instrument's. A found conflict still lets later checks
 * run.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class DifferentSpeakerConflict:IDetectionConflict
    {
        private readonly SessionData sessionData;
        private readonly PhoenixCompleteInstrument? phoenixInstrument;
        private StrictSide side;

        public DifferentSpeakerConflict(SessionData sessionData, PhoenixCompleteInstrument? phoenixInstrument, StrictSide side)
        {
            this.sessionData = sessionData;
            this.phoenixInstrument = phoenixInstrument;
            this.side = side;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new ConnectConflictType[] { ConnectConflictType.DifferentSpeaker };
            return HasSameSpeaker() == false; 
        }

        /// <summary>
        /// A missing detected instrument counts as a match, and so does any selection whose
        /// RemovableSpeaker is not exactly "HIPC.RemovableSpeaker.Yes". Example: a selected key
        /// with a removable speaker and fitting level A, against an instrument configured with
        /// level B, gives false, which ConflictExists turns into a conflict.
        /// </summary>
        private bool HasSameSpeaker()
        {
            if (phoenixInstrument == null)
            {
                return true;
            }

            var selectedInstrumentKey = sessionData.InstrumentSelection?.Value(side)?.InstrumentKey;
            var selectedInstrumentExistsAndIsRespecification = selectedInstrumentKey.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes";
            var selectedIsReSpecificationAndInstrumentFittingLevelAreEqual =
                selectedInstrumentExistsAndIsRespecification &&
                phoenixInstrument.HipcConfiguration.FittingLevel() == selectedInstrumentKey.FittingLevel();
            var hasSameSpeaker = !selectedInstrumentExistsAndIsRespecification ||
                        selectedIsReSpecificationAndInstrumentFittingLevelAreEqual;
            return hasSameSpeaker;
        }

        public bool ShouldProceed => true;
    }
}
