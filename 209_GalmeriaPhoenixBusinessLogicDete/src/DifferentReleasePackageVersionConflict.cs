/*
 * Reports DifferentReleasePackageVersion when the detected instrument's release package version,
 * cut down to major and minor, differs from the version of the instrument selected in the session.
 * Finding it never stops the checks after it.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class DifferentReleasePackageVersionConflict : IDetectionConflict
    {
        private readonly PhoenixCompleteInstrument? phoenixInstrument;
        private readonly MediumConnectionSession mediumConnection;
        private readonly SessionData sessionData;

        public DifferentReleasePackageVersionConflict(SessionData sessionData, MediumConnectionSession mediumConnection, PhoenixCompleteInstrument? phoenixInstrument)
        {
            this.sessionData = sessionData;
            this.mediumConnection = mediumConnection;
            this.phoenixInstrument = phoenixInstrument;
        }

        public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
        {
            conflictsFound = new ConnectConflictType[] { ConnectConflictType.DifferentReleasePackageVersion };
            return this.IsDifferentReleasePackageVersion();
        }

        public bool ShouldProceed => true;

        /// <summary>
        /// No instrument, or a null version on either side, means no conflict. Example: an
        /// instrument version 2.3.4 takes part in the comparison as 2.3.
        /// </summary>
        private bool IsDifferentReleasePackageVersion()
        {
            if (phoenixInstrument == null)
            {
                return false;
            }

            var instrumentReleasePackageVersion = phoenixInstrument.HipcConfiguration.ReleasePackageVersion().ExtractVersion();
            // The session side comes from the instrument's port on this connection; the
            // constructor takes no side.
            var instrumentSide = Utils.Convert(mediumConnection, phoenixInstrument.Port);
            var sessionReleasePackageVersion = sessionData.InstrumentSelection.Value(instrumentSide)?.InstrumentKey.ReleasePackageVersion();;
                var differentReleasePackageVersion = sessionReleasePackageVersion != null &&
                                     instrumentReleasePackageVersion != null &&
                                     sessionReleasePackageVersion.Equals(instrumentReleasePackageVersion) == false;
            return differentReleasePackageVersion;

        }
    }
}
