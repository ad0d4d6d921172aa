/*
 * Reports DifferentSerialNumber whenever HasSameSerialNumber is false for the detected instrument
 * and the given side. Finding it does not stop later checks.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    partial class DifferentSerialNumberConflict : IDetectionConflict , ILoggable
    {
        private readonly PhoenixCompleteInstrument? phoenixInstrument;
        private readonly SessionData sessionData;
        private StrictSide side;

        /// <summary>
        /// The logging argument may be null and is stored in Logging as given.
        /// </summary>
        public DifferentSerialNumberConflict(
            SessionData sessionData,
            PhoenixCompleteInstrument? phoenixInstrument,
            StrictSide side,
            ILogging? logging)
        {
            this.sessionData = sessionData;
            this.phoenixInstrument = phoenixInstrument;
            this.side = side;
            this.Logging = logging;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new [] {ConnectConflictType.DifferentSerialNumber};
            // The out list is filled on both outcomes, but the caller uses it only when true is
            // returned.
            return this.HasSameSerialNumber() == false;
        }

        public bool ShouldProceed => true;

        public ILogging? Logging { get; private set; }
    }
}
