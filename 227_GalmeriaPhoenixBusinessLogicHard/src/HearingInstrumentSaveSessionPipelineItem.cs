using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Comparison;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Session storage
/// </summary>
[Export("HearingInstrument", typeof(ISaveSessionPipelineItem), IsSingleton = true)]
public class HearingInstrumentSaveSessionPipelineItem : ISaveSessionPipelineItem, ILoggable
{
    private readonly IHearingInstrumentSessionPersistor hearingInstrumentSessionPersistor;

    /// <inheritdoc />
    public ILogging Logging { get; }

    /// <summary>
    ///  Default constructor
    /// </summary>
    [ImportingConstructor]
    public HearingInstrumentSaveSessionPipelineItem(IHearingInstrumentSessionPersistor hearingInstrumentSessionPersistor, [Instance(IsOptional = true)] ILogging<HearingInstrumentSaveSessionPipelineItem> logging = null)
    {
        this.hearingInstrumentSessionPersistor = hearingInstrumentSessionPersistor;
        Logging = logging;
    }

    /// <inheritdoc/>
    public void Process(SessionData storedSessionData, SessionData processedSessionData)
    {
        // The cheap projection check runs first so the costly device-data transform in
        // IsExportableDataModified only happens when something outside persistable data differs.
        if (!ShouldProcessData(storedSessionData, processedSessionData))
        {
            return;
        }

        // Any modification kind, including a fitting-id-only change, causes that ear to be
        // written.
        var isExportableDataModifiedSides = hearingInstrumentSessionPersistor.IsExportableDataModified(storedSessionData, processedSessionData);

        var persistHearigInstrumentDatHearingInstrumentSides = new List<StrictSide>();
        
        if (isExportableDataModifiedSides.Left != ExportableDataModification.None)
        {
            persistHearigInstrumentDatHearingInstrumentSides.Add(StrictSide.Left);
        }

        if (isExportableDataModifiedSides.Right != ExportableDataModification.None)
        {
            persistHearigInstrumentDatHearingInstrumentSides.Add(StrictSide.Right);
        }

        // When neither ear changed, nothing is sent to the instruments at all.
        if (persistHearigInstrumentDatHearingInstrumentSides.Count > 0)
        {
            hearingInstrumentSessionPersistor.PersistSessionData(processedSessionData, persistHearigInstrumentDatHearingInstrumentSides.ToArray());
        }
    }

    /// <inheritdoc/>
    public Task ProcessAsync(SessionData storedSessionData, SessionData processedSessionData, CommitSessionDataTransactionSettings commitSettings)
    {
        // Both side lists are computed before the early exit because either one alone can force a
        // write even when session content is equal.
        var sides_FactorySettings = GetSidesModifiedBecauseOfFactorySettings(commitSettings);
        var sides_HiSettingsOverwritten = GetSidesWithInstrumentSettingsOverwritten(commitSettings);

        var shouldProcessData = ShouldProcessData(storedSessionData, processedSessionData, sides_FactorySettings, sides_HiSettingsOverwritten);

        if (!shouldProcessData)
        {
            //Nothing modified.
            return Task.CompletedTask;
        }
        

        // This must be computed before TryReuseFittingId is adjusted and before sides are chosen;
        // the adjustment and the side selection both depend on it.
        var isExportableDataModifiedSides = hearingInstrumentSessionPersistor.IsExportableDataModified(storedSessionData, processedSessionData);

        // Below code "decorates" the commitSettings.TryReuseFittingId, so that it is specified correct, respecting the actual content modification.
        // Thus the important part is /why/, and /when/ hearingInstrumentSessionPersistor.IsExportableDataModified is calculated.
        if (commitSettings.TryReuseFittingId.Left && isExportableDataModifiedSides.Left == ExportableDataModification.OnlyContent)
        {
            // When only content changed, the existing fitting id can no longer be reused for the
            // changed content, so reuse is turned off for this ear. This mutates the caller's
            // settings object.
            commitSettings.TryReuseFittingId.Left = false;
        }

        if (commitSettings.TryReuseFittingId.Right && isExportableDataModifiedSides.Right == ExportableDataModification.OnlyContent)
        {
            commitSettings.TryReuseFittingId.Right = false;
        }

        var persistHearigInstrumentDataSides = new List<StrictSide>();

        // An ear is written when its exportable data changed, its factory-settings conflict counts
        // as a modification, or its instrument settings were overwritten.
        if (isExportableDataModifiedSides.Left != ExportableDataModification.None || sides_FactorySettings.Contains(StrictSide.Left) || sides_HiSettingsOverwritten.Contains(StrictSide.Left))
        {
            persistHearigInstrumentDataSides.Add(StrictSide.Left);
        }

        if (isExportableDataModifiedSides.Right != ExportableDataModification.None || sides_FactorySettings.Contains(StrictSide.Right) || sides_HiSettingsOverwritten.Contains(StrictSide.Right))
        {
            persistHearigInstrumentDataSides.Add(StrictSide.Right);
        }

        if (persistHearigInstrumentDataSides.Count <= 0)
        {
            return Task.CompletedTask; // Nothing of the exportable data is modified, and factory settings or overwritten, thus no need to push data to HI.
        }

        // With both ears selected, the persistor requires TryReuseFittingId to match between Left
        // and Right, so when the adjustments above made them differ each ear is persisted on its own
        // with its own flag.
        if (persistHearigInstrumentDataSides.Count > 1 && commitSettings.TryReuseFittingId.Left != commitSettings.TryReuseFittingId.Right)
        {
            return Task.WhenAll(persistHearigInstrumentDataSides.Select(side => hearingInstrumentSessionPersistor.PersistSessionDataAsync(processedSessionData, [side], commitSettings)));
        }

        return hearingInstrumentSessionPersistor.PersistSessionDataAsync(processedSessionData, persistHearigInstrumentDataSides.ToArray(), commitSettings);
    }

    /// <summary>
    /// The method will be fast and no content decoding/deserialzation is invoked, as it's critical on the vitality of the app.
    /// </summary>
    private bool ShouldProcessData(SessionData storedSessionData, SessionData processedSessionData)
    {
        // Both sessions must have finished loading; otherwise a comparison would see a half-loaded
        // session as a change.
        if (!AreSessionsCompleted(storedSessionData, processedSessionData))
        {
            return false;
        }

        if (SessionDataProjectionComparison.AreSessionDataWithoutPersistableDataEqual(storedSessionData, processedSessionData))
        {
            //Nothing modified.
            return false;
        }

        return true;
    }

    /// <summary>
    /// The method will be fast and no content decoding/deserialzation is invoked, as it's critical on the vitality of the app.
    /// </summary>
    /// <returns>true if data should be committed to HI; otherwise false</returns>
    private bool ShouldProcessData(SessionData storedSessionData, SessionData processedSessionData, IEnumerable<StrictSide> sidesModifiedBecauseOfFactorySettings, IEnumerable<StrictSide> sidesWithInstrumentSettingsOverwrittten)
    {
        if (!AreSessionsCompleted(storedSessionData, processedSessionData))
        {
            return false;
        }

        // Equal projections still lead to a write when any ear has a factory-settings conflict or
        // overwritten instrument settings.
        return
            !SessionDataProjectionComparison.AreSessionDataWithoutPersistableDataEqual(storedSessionData, processedSessionData)
            || sidesModifiedBecauseOfFactorySettings.Any()
            || sidesWithInstrumentSettingsOverwrittten.Any();
    }

    private bool AreSessionsCompleted(SessionData storedSessionData, SessionData processedSessionData)
    {
        // The processed session is checked first, so when both are incomplete only this message is
        // logged.
        if (!processedSessionData.IsCompleted)
        {
            this.Log().Info("Process(...) --> processedSessionData.IsCompleted==false. Ignoring persisting to HI, as session loading was not finished.");
            return false;
        }

        if (!storedSessionData.IsCompleted)
        {
            this.Log().Info("Process(...) --> storedSessionData.IsCompleted==false. Ignoring persisting to HI, as session just finished loading.");
            return false;
        }

        return true;
    }

    private static StrictSide[] GetSidesModifiedBecauseOfFactorySettings(CommitSessionDataTransactionSettings commitSettings)
    {
        // Factory-settings conflicts count only when TreatFactorySettingsAsModification is set;
        // otherwise an empty array is returned, so they never force a write. Null connection
        // states per side are skipped through the null-conditional checks.
        return commitSettings.TreatFactorySettingsAsModification
            ? commitSettings.MediumConnectionSession.ConnectionState
                .SidesWhere(predicate: x => x?.ConnectConflicts?.Contains(ConnectConflictType.FactorySettings) == true)
                .ToArray()
            : [];
    }

    private static StrictSide[] GetSidesWithInstrumentSettingsOverwritten(CommitSessionDataTransactionSettings commitSettings)
    {
        // Unlike factory settings, overwritten instrument settings are always considered, with no
        // opt-in flag.
        return commitSettings.MediumConnectionSession.ConnectionState
            .SidesWhere(predicate: x => x?.InstrumentSettingsOverwritten == true)
            .ToArray();
    }
}
