/*
 * Decides by release package version whether the detected instruments fit a two-sided instrument
 * selection. When only one side is detected, its version is compared with the selection's. When
 * both are detected, their major versions are compared with each other. An unsupported detected
 * instrument or a one-sided selection leaves the result unflagged.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class InstrumentsCompatibleWithSelectionConflict : IDetectionConflict
{
    private readonly SessionData sessionData;
    private readonly Sideable<PhoenixCompleteInstrument> detectedInstruments;

    public InstrumentsCompatibleWithSelectionConflict(SessionData sessionData, Sideable<PhoenixCompleteInstrument> detectedInstruments)
    {
        this.sessionData = sessionData;
        this.detectedInstruments = detectedInstruments;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        // Any detected instrument unsupported by the platform configuration ends the check with an
        // empty list and no conflict.
        if (this.detectedInstruments == null || this.detectedInstruments.AsEnumerable().Any(di => !di.InstrumentSupportedByPlatformConfiguration))
        {
            conflictsFound = [];
            return false;
        }

        conflictsFound = new List<ConnectConflictType>() { ConnectConflictType.InstrumentIncompatibleWithSelection };

        // A selection without both sides returns false without reaching the major-version
        // comparison below.
        if (this.sessionData.InstrumentSelection.HasBoth())
        {
            if (!this.detectedInstruments.HasBoth())
            {
                // Takes the version of the first selected instrument, in enumeration order, as the
                // reference.
                var selectedInstrumentReleasePackageVersion = this.sessionData
                    .InstrumentSelection
                    .AsEnumerable()
                    .Select(e => e.InstrumentKey.ReleasePackageVersion())
                    .First();

                var detectedInstrument = this
                    .detectedInstruments
                    .AsEnumerable()
                    .SingleOrDefault(e => e?.HipcConfiguration.ReleasePackageVersion() is not null);

                var detectedInstrumentPackageVersion = detectedInstrument?.HipcConfiguration.ReleasePackageVersion();

                // If no detected instrument has a version, or the versions match, control falls
                // through to the both-sides check, which returns false because only one side was
                // detected.
                if (detectedInstrumentPackageVersion is not null)
                {
                    detectedInstrumentPackageVersion = DiscoverDetectionHelper.ExtractVersion(detectedInstrumentPackageVersion);
                    selectedInstrumentReleasePackageVersion = DiscoverDetectionHelper.ExtractVersion(selectedInstrumentReleasePackageVersion);

                    if (!detectedInstrumentPackageVersion.Equals(selectedInstrumentReleasePackageVersion))
                    {
                        // E.g. selected 2.1 against detected 2.3 adds OutdatedSettingsVersion,
                        // while selected 2.3 against detected 2.1 reports only the
                        // incompatibility.
                        if (selectedInstrumentReleasePackageVersion < detectedInstrumentPackageVersion)
                        {
                            conflictsFound = [ConnectConflictType.InstrumentIncompatibleWithSelection, ConnectConflictType.OutdatedSettingsVersion];
                        }

                        return true;
                    }
                }
            }
        }
        else
        {
            return false;
        }

        if (!this.detectedInstruments.HasBoth())
        {
            return false;
        }

        var left = this.detectedInstruments.Left;
        var right = this.detectedInstruments.Right;

        // Only majors matter: left 4.2 with right 4.7 passes, but 4.x with 5.x is a conflict.
        return left.HipcConfiguration.ReleasePackageVersion().Major != right.HipcConfiguration.ReleasePackageVersion().Major;
    }

    public bool ShouldProceed => false;
}
