/*
 * Reports IncorrectFittingSoftwareVersion when the instrument's minimum required fitting software
 * version is above the session's fitting software version. Major is compared first, then minor.
 * Missing data on either side means no conflict.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class OutdatedMinimumFittingSoftwareVersionConflict : IDetectionConflict
{
    private readonly SessionData? sessionData;
    private readonly PhoenixCompleteInstrument? phoenixInstrument;

    public OutdatedMinimumFittingSoftwareVersionConflict(SessionData? sessionData, PhoenixCompleteInstrument? phoenixInstrument)
    {
        this.sessionData = sessionData;
        this.phoenixInstrument = phoenixInstrument;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictTypes)
    {
        conflictTypes = new List<ConnectConflictType>() { ConnectConflictType.IncorrectFittingSoftwareVersion };
        if (this.phoenixInstrument == null)
        {
            return false;
        }

        var livesciaMinimumFittingSoftwareVersion = this.phoenixInstrument.MinimumFittingSoftwareVersion;

        var fittingSoftwareVersion = this.sessionData?.FittingSoftwareVersion;
        if (fittingSoftwareVersion == null || livesciaMinimumFittingSoftwareVersion == null)
        {
            return false;
        }

        // A higher major decides outright: a minimum of 4.0 against a session at 3.9 is a
        // conflict.
        if (livesciaMinimumFittingSoftwareVersion.Major > fittingSoftwareVersion.MajorVersion)
        {
            return true;
        }

        // With equal majors the minor decides: minimum 3.2 against 3.1 is a conflict, against 3.2
        // it is not. Build and revision parts are never compared.
        if (livesciaMinimumFittingSoftwareVersion.Major == fittingSoftwareVersion.MajorVersion &&
            livesciaMinimumFittingSoftwareVersion.Minor > fittingSoftwareVersion.MinorVersion)
        {
            return true;
        }

        return false;
    }

    public bool ShouldProceed => false;
}
