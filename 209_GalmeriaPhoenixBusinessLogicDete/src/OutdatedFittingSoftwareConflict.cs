/*
 * Flags the connected instrument's fitting software as incorrect in two cases: its release package
 * version is newer than the latest model version known for the instrument selected on that port,
 * or the platform configuration does not support it. The selected instrument's family must first
 * pass IsDetectable, which queries the activation state through IQueryHipcModel and may attempt a
 * delayed activation. A family that is disabled or in an unknown state is logged and skipped.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Syrora.MpConfig;

internal class OutdatedFittingSoftwareConflict : IDetectionConflict, ILoggable
{
    private readonly PhoenixCompleteInstrument? phoenixInstrument;
    private readonly MediumConnectionSession mediumConnection;
    private readonly SessionData sessionData;
    private readonly IQueryHipcModel queryHipcModel;

    public OutdatedFittingSoftwareConflict(
        SessionData sessionData,
        MediumConnectionSession mediumConnection,
        PhoenixCompleteInstrument? phoenixInstrument,
        IQueryHipcModel queryHipcModel,
        ILogging logging)
    {
        this.sessionData = sessionData;
        this.mediumConnection = mediumConnection;
        this.phoenixInstrument = phoenixInstrument;
        this.queryHipcModel = queryHipcModel;
        this.Logging = logging;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictTypes)
    {
        conflictTypes = new List<ConnectConflictType>() { ConnectConflictType.IncorrectFittingSoftwareVersion };

        // A missing instrument means no conflict, though conflictTypes is already filled.
        if (this.phoenixInstrument == null)
        {
            return false;
        }

        var connectedPhoenixReleaseVersion =
            DiscoverDetectionHelper.ExtractVersion(this.phoenixInstrument.HipcConfiguration.ReleasePackageVersion());

        // The port is mapped to a side, so the selection entry for that side supplies the model to
        // compare against.
        StrictSide connectionPort = Utils.Convert(this.mediumConnection, this.phoenixInstrument.Port);

        var selectionInstrument = this.sessionData.InstrumentSelection.Value(connectionPort)?.InstrumentKey;
        if (!this.IsDetectable(selectionInstrument))
        {
            this.Logging.Log().Warn("{0}: conflict is not processed when the family is disabled", nameof(OutdatedFittingSoftwareConflict));
            return false;
        }

        // Looks up the newest model version for the selected configuration; when none is found,
        // the null-conditional passes null on to ExtractVersion.
        var latestValidInstrumentRelease = queryHipcModel.GetLatestModelVersion(selectionInstrument!.ToHearingDeviceConfiguration());
        var latestReleasePackageVersion = DiscoverDetectionHelper.ExtractVersion(latestValidInstrumentRelease?.ReleasePackageVersion);

        var incorrectReleaseVersion = false;
        // If either version is missing, the comparison is skipped and only the platform-support
        // flag decides; e.g. latest 5.0 against connected 5.1 is incorrect.
        if (latestReleasePackageVersion is not null && connectedPhoenixReleaseVersion is not null)
        {
            incorrectReleaseVersion = latestReleasePackageVersion < connectedPhoenixReleaseVersion;
        }

        return incorrectReleaseVersion || !this.phoenixInstrument.InstrumentSupportedByPlatformConfiguration;
    }

    /// <summary>
    /// Maps activation state to detectability. Disabled and unlisted states give false, Activated
    /// and Enabled give true, and ToBeActivated returns the result of a delayed activation attempt,
    /// so calling this check can change activation state.
    /// </summary>
    private bool IsDetectable(HipcConfiguration selectionInstrument)
    {
        try
        {
            var hipcconfiguration = selectionInstrument.ToHearingDeviceConfiguration();
            var state = this.queryHipcModel.GetActivationState(hipcconfiguration);

            return state switch
            {
                ActivationState.Disabled => false,
                ActivationState.Activated or ActivationState.Enabled => true,
                ActivationState.ToBeActivated => this.queryHipcModel.TryDelayedActivate(hipcconfiguration),
                _ => false,
            };
        }
        catch (ArgumentException)
        {
            // An ArgumentException from the conversion or the query is handled like a disabled
            // family.
            this.Logging.Log().Warn("Unknown instrument activation state. It is treated as disabled by default.");
            return false;
        }
    }

    public ILogging Logging { get; private set; }

    public bool ShouldProceed => false;
}
