/*
 * Reports OutdatedSettingsVersion, while letting detection proceed, when the release package
 * version of the instrument selected for the connection port's side is older than the connected
 * instrument's version.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class OutdatedSettingsVersionConflict : IDetectionConflict
{
    private readonly PhoenixCompleteInstrument? phoenixInstrument;
    private readonly MediumConnectionSession mediumConnection;
    private readonly SessionData sessionData;

    public OutdatedSettingsVersionConflict(SessionData sessionData, MediumConnectionSession mediumConnection, PhoenixCompleteInstrument? phoenixInstrument)
    {
        this.sessionData = sessionData;
        this.mediumConnection = mediumConnection;
        this.phoenixInstrument = phoenixInstrument;
    }

    private bool OutdatedSettingsVersion()
    {
        if (this.phoenixInstrument == null)
        {
            return false;
        }

        // Only the connected version goes through VersionHelper.ExtractVersion; the selection's
        // version is compared as returned.
        var connectedPhoenixReleaseVersion =
            VersionHelper.ExtractVersion(this.phoenixInstrument.HipcConfiguration.ReleasePackageVersion());

        StrictSide connectionPort = Utils.Convert(this.mediumConnection, this.phoenixInstrument.Port);
        // With no selection for the mapped side the value is null, so there is no conflict.
        var selectionReleaseVersion =
            this.sessionData.InstrumentSelection.Value(connectionPort)?.InstrumentKey.ReleasePackageVersion();

        // E.g. selection 3.1 against connected 3.4 is outdated; 3.4 against 3.1, or either version
        // missing, is not.
        return selectionReleaseVersion is not null &&
               connectedPhoenixReleaseVersion is not null &&
               selectionReleaseVersion < connectedPhoenixReleaseVersion;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        // Set before checking, so it is filled even when false is returned.
        conflictsFound = new List<ConnectConflictType>() { ConnectConflictType.OutdatedSettingsVersion };
        return this.OutdatedSettingsVersion();
    }

    public bool ShouldProceed => true;
}
