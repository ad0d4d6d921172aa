/*
 * Reports DifferentAcoustics when the acoustic options of the instrument selected for a side do
 * not match the acoustics stored in the detected instrument's configuration; a found conflict
 * still lets later checks run. HasSameAcoustics walks every AcousticType except Receiver and looks
 * the type up among the session's options. It compares each one with the string
 * GetInstrumentAcoustic reads from the configuration and stops at the first mismatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class DifferentAcousticsConflict : IDetectionConflict
    {
        private readonly SessionData sessionData;
        private readonly PhoenixCompleteInstrument? phoenixInstrument;
        private StrictSide side;

        public DifferentAcousticsConflict(SessionData sessionData, PhoenixCompleteInstrument? phoenixInstrument, StrictSide side)
        {
            this.sessionData = sessionData;
            this.phoenixInstrument = phoenixInstrument;
            this.side = side;
        }

        /// <summary>
        /// A missing instrument always counts as a match. Example: with no session selection and an
        /// instrument whose configuration has acoustic options but no earpiece,
        /// GetInstrumentAcoustic returns "HIPC.Earpiece.None", which is not empty, so the result is
        /// false.
        /// </summary>
        private bool HasSameAcoustics()
        {
            var hasSameAcoustics = true;
            var sessionAcoustics = sessionData.InstrumentSelection.Value(side)?.InstrumentKey.GetAllAcousticOptions();

            if (sessionAcoustics == null && phoenixInstrument == null)
            {
                return true;
            }

            if (phoenixInstrument == null)
            {
                return true;
            }

            foreach (AcousticType acousticType in Enum.GetValues(typeof(AcousticType)))
            {
                // The receiver is no acoustic option of the instrument's configuration (as the partial fitting prescriber skips it).
                if (acousticType == AcousticType.Receiver) continue;
                AcousticOption? acousticOption = null;

                if (sessionAcoustics != null)
                {
                    acousticOption = sessionAcoustics.FirstOrDefault(a => a.AcousticType == acousticType);
                }

                var instrumentAcoustic = GetInstrumentAcoustic(acousticType);
                // When the session has no option of this type, only a non-empty instrument value
                // is a mismatch. When it has one, the option's Value must equal the instrument
                // string.
                if (acousticOption == null ? !string.IsNullOrEmpty(instrumentAcoustic) : acousticOption.Value.Equals(instrumentAcoustic) == false)
                {
                    hasSameAcoustics = false;
                    break;
                }
            }
            
            return hasSameAcoustics;
        }

        /// <summary>
        /// Returns an empty string when the configuration has no acoustic options at all. Otherwise
        /// it returns the value for the type, or the "HIPC.&lt;type&gt;.None" placeholder when that
        /// value is empty. A type not named in the switch, such as Receiver, throws
        /// ArgumentOutOfRangeException, so the loop in HasSameAcoustics must keep skipping it.
        /// </summary>
        private string GetInstrumentAcoustic(AcousticType acousticType)
        {
            // phoenixInstrument is used here without a check; HasSameAcoustics calls this method
            // only after it has returned for a null instrument.
            var config = phoenixInstrument.HipcConfiguration;
            var acousticOptions = config.GetAcousticOptions();
            string acousticKey = string.Empty;

            if (acousticOptions.IsNullOrEmpty())
            {
                return acousticKey;
            }

            switch (acousticType)
            {
                case AcousticType.Earpiece:
                    var earPiece = config.Earpiece();
                    return string.IsNullOrEmpty(earPiece) ? "HIPC.Earpiece.None" : earPiece;
                case AcousticType.Hook:
                    var hook = config.Hook();
                    return string.IsNullOrEmpty(hook) ? "HIPC.Hook.None" : hook;
                case AcousticType.Tubing:
                    var tubing = config.Tubing();
                    return string.IsNullOrEmpty(tubing) ? "HIPC.Tubing.None" : tubing;
                case AcousticType.Vent:
                    var vent = config.Vent();
                    return string.IsNullOrEmpty(vent) ? "HIPC.Vent.None" : vent;
                case AcousticType.AttachmentMethod:
                    var attachmentMethod = config.AttachmentMethod();
                    return string.IsNullOrEmpty(attachmentMethod) ? "HIPC.AttachmentMethod.None" : attachmentMethod;
                default:
                    throw new ArgumentOutOfRangeException(nameof(acousticType), acousticType, null);
            }
        }
        
        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new ConnectConflictType[] { ConnectConflictType.DifferentAcoustics };
            return !HasSameAcoustics();
        }

        public bool ShouldProceed => true;
    }
}
