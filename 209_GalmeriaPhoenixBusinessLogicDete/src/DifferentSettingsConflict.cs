/*
 * Reports DifferentSettings unless the detected instrument on this side carries the same non-empty
 * fitting id as the session. Finding it ends the run of checks, but this is the last check in the
 * connect list, so no check in that list is skipped because of it.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    internal class DifferentSettingsConflict : IDetectionConflict
    {
        private readonly SessionData sessionData;
        private readonly MediumConnectionSession mediumConnection;
        private readonly PhoenixCompleteInstrument? phoenixInstrument;
        private readonly StrictSide side;

        public DifferentSettingsConflict(
            SessionData sessionData,
            MediumConnectionSession mediumConnection,
            PhoenixCompleteInstrument? phoenixInstrument,
            StrictSide side)
        {
            this.sessionData = sessionData;
            this.mediumConnection = mediumConnection;
            this.phoenixInstrument = phoenixInstrument;
            this.side = side;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new[] { ConnectConflictType.DifferentSettings };
            return this.IsSameFittingId() == false;
        }

        public bool ShouldProceed => false;

        /// <summary>
        /// True only when an instrument exists, its port maps to the side being checked, and the
        /// session's fitting id for that side is neither null nor Guid.Empty and equals the
        /// instrument's. A missing instrument, an instrument on the other side or an empty session
        /// id therefore each count as a conflict, even when the instrument's id is also empty.
        /// </summary>
        private bool IsSameFittingId()
        {
            var bo = false;
            if (phoenixInstrument == null)
            {
                return bo;
            }

            if (Utils.Convert(mediumConnection, phoenixInstrument.Port) == side)
            {
                var sessionFittingId = sessionData.FittingControlState.FittingId?.Value(side);
                var isFittingIdEmpty = sessionFittingId == null || sessionFittingId == Guid.Empty;
                if (isFittingIdEmpty == false && phoenixInstrument.FittingId == sessionFittingId)
                {
                    bo = true;
                }
            }

            return bo;
        }
    }
}
