/*
 * Decides, ear by ear, whether the device data exported from two session snapshots differs, and
 * pushes session data to the instrument through the fitting manager facade.
 * IsExportableDataModified runs each SessionData through the transformation engine to get sided
 * device data. It then compares the fitting IDs and the content, ignoring the end-user-setting
 * sections named by the configuration helper, and gives each side a modification kind.
 * PersistSessionData and PersistSessionDataAsync pass the chosen sides to the facade; the async
 * form reduces the sided reuse-fitting-id setting to one flag. Each transformation is timed, and
 * the timings are summarized in the info log.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Syrora.AudiologyService;
using Syrora.AudiologyService.TransformationEngine;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Comparison;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using HalDataTypes = Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <inheritdoc />
[Export(typeof(IHearingInstrumentSessionPersistor), IsSingleton = true)]
public sealed class HearingInstrumentSessionPersistor : IHearingInstrumentSessionPersistor, ILoggable
{
    /// <summary>
    /// These dependencies are wrapped in Lazy, so each one is only created on its first .Value
    /// access, not when the persistor is constructed.
    /// </summary>
    private readonly Lazy<IFittingManagerFacade>               fittingManagerFacade;
    private readonly Lazy<ITransformationEngine>               transformationEngine;
    private readonly Lazy<EndUserSettingsConfigurationHelper>  endUserSettingsConfigurationHelper;

    /// <inheritdoc />
    public ILogging Logging { get; }

    /// <summary>
    /// Holds the elapsed milliseconds of every TransformSessionData call; entries are only ever
    /// added, and each statistics dump reads all of them.
    /// </summary>
    private readonly ConcurrentBag<double> transformationEngineTransformForwardMeasurementsMs = [];

    /// <summary>Initializes a new instance of the <see cref="HearingInstrumentSessionPersistor"/> class.</summary>
    /// <param name="fittingManagerFacade">The fitting manager facade.</param>
    /// <param name="transformationEngine">The transformation engine.</param>
    /// <param name="endUserSettingsConfigurationHelper">The end user settings configuration helper.</param>
    /// <param name="logging">The logging.</param>
    [ImportingConstructor]
    public HearingInstrumentSessionPersistor(
          Lazy<IFittingManagerFacade>                fittingManagerFacade
        , Lazy<ITransformationEngine>                transformationEngine
        , Lazy<EndUserSettingsConfigurationHelper>   endUserSettingsConfigurationHelper
        , [Instance(IsOptional = true)] ILogging<HearingInstrumentSessionPersistor> logging = null
    )
    {
        this.fittingManagerFacade                 = fittingManagerFacade;
        this.transformationEngine                 = transformationEngine;
        this.endUserSettingsConfigurationHelper   = endUserSettingsConfigurationHelper;
        this.Logging = logging;
    }

    /// <inheritdoc />
    public Sideable<ExportableDataModification> IsExportableDataModified(SessionData sessionData1, SessionData sessionData2)
    {
        // Either result is null when that session lacks HISystemConfiguration or
        // InstrumentSelection, and then the null-conditional reads below give null for both of its
        // sides.
        var sessionData1ExportableData = TransformSessionData(sessionData1);
        var sessionData2ExportableData = TransformSessionData(sessionData2);

        var sessionData1LeftExportableData   = sessionData1ExportableData?.Left;
        var sessionData1RightExportableData  = sessionData1ExportableData?.Right;
        var sessionData2LeftExportableData   = sessionData2ExportableData?.Left;
        var sessionData2RightExportableData  = sessionData2ExportableData?.Right;

        // A fitting ID only counts as changed when both snapshots have data for that side, so a
        // side that appears or disappears is never a fitting ID change.
        var leftFittingIdHasChanged  = sessionData1LeftExportableData != null && sessionData2LeftExportableData != null && sessionData1LeftExportableData.FittingId != sessionData2LeftExportableData.FittingId;
        var rightFittingIdHasChanged = sessionData1RightExportableData != null && sessionData2RightExportableData != null && sessionData1RightExportableData.FittingId != sessionData2RightExportableData.FittingId;

        // Picks one side of the second snapshot, Left first; that side's HipcConfiguration
        // supplies the ignored section names, and the same list is then used for both ears.
        var sides = sessionData2LeftExportableData != null ? StrictSide.Left
            : sessionData2RightExportableData != null ? StrictSide.Right
            : (StrictSide?)null;

        // When the second snapshot has neither side, the list is empty and Value(sides.Value) is
        // never evaluated.
        var listOfSeusUtlSectionNames = sides.HasValue 
            ? endUserSettingsConfigurationHelper.Value.GetSeusUtlNames(sessionData2ExportableData.Value(sides.Value).HipcConfiguration)
            : [];

        // Content is only compared when the first snapshot has that side; when it doesn't, that
        // side reports no content change, so a side present only in the second snapshot comes out
        // as None.
        var leftContentHasChanged  = sessionData1LeftExportableData != null && !DeviceDataComparison.AreDeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(sessionData1LeftExportableData, sessionData2LeftExportableData, listOfSeusUtlSectionNames);
        var rightContentHasChanged = sessionData1RightExportableData != null && !DeviceDataComparison.AreDeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(sessionData1RightExportableData, sessionData2RightExportableData, listOfSeusUtlSectionNames);

        // Example: if Left has a different fitting ID but equal content, and Right is unchanged on
        // both counts, the result is Left = OnlyFittingId and Right = None.
        return new Sideable<ExportableDataModification>
        {
            Left  =  ToModificationEnum(leftFittingIdHasChanged, leftContentHasChanged),
            Right =  ToModificationEnum(rightFittingIdHasChanged, rightContentHasChanged)
        };

        static ExportableDataModification ToModificationEnum(bool fittingIdHasChanged, bool contentHasChanged)
        {
            // Four outcomes: no change gives None, content alone gives OnlyContent, fitting ID
            // alone gives OnlyFittingId, and both give ContentAndFittingId.
            if (!fittingIdHasChanged && !contentHasChanged)
            {
                return ExportableDataModification.None;
            }

            // think of it like a 'reusefittingId' parameter when persisting the sessiondatas.
            return !fittingIdHasChanged
                ? ExportableDataModification.OnlyContent
                : !contentHasChanged
                    ? ExportableDataModification.OnlyFittingId
                    : ExportableDataModification.ContentAndFittingId;
        }
    }

    /// <inheritdoc />
    public void PersistSessionData(SessionData sessionData, StrictSide[] sides)
    {
        // A null sides array logs as an empty list; the array itself goes to the facade unchanged,
        // with false as the third argument.
        this.Log().Info($"PersistSessionData for sides '{string.Join(";", sides?.Select(v => v.ToString()) ?? [])}'");
        fittingManagerFacade.Value.SetDeviceData(sessionData, sides, false);
    }

    /// <inheritdoc/>
    public Task PersistSessionDataAsync(SessionData sessionData, StrictSide[] sides, CommitSessionDataTransactionSettings commitSettings)
    {
        // A null or empty sides array does nothing and returns a completed task, and
        // commitSettings is not read.
        if (sides.IsNullOrEmpty())
        {
            return Task.CompletedTask;
        }

        //Because`commitSettings.TryReuseFittingId` is represented sided.
        bool tryReuseFittingId;
        // The facade takes a single reuse flag, so with two sides they must be exactly Left and
        // Right and their sided flags must agree.
        if (sides.Length > 1)
        {
            // For example, [Left, Left], or any array with three entries, throws here.
            if (sides.Length != 2 || sides[0] == sides[1])
            {
                throw new ArgumentException($"Specified more than one side. Must be {nameof(StrictSide.Left)} and {nameof(StrictSide.Right)}, but found '{string.Join("|", sides)}'", nameof(sides));
            }

            if (commitSettings.TryReuseFittingId.Left != commitSettings.TryReuseFittingId.Right)
            {
                throw new ArgumentException($"Specified more than one side. '{nameof(commitSettings)}' Must be of same value ,but found /Left/{commitSettings.TryReuseFittingId.Left}/Right/{commitSettings.TryReuseFittingId.Right}/'", nameof(commitSettings));
            }
            tryReuseFittingId = commitSettings.TryReuseFittingId.Left;
        }
        else if (sides.Length == 1)
        {
            // A single side simply uses its own sided flag.
            tryReuseFittingId = commitSettings.TryReuseFittingId.Value(sides[0]);
        }
        else
        {
            // Only reachable if Length were below 1 without being empty, which an array length
            // cannot be.
            throw new ArgumentException("IMPOSSIBLE! 'sides' length is less than 0");
        }

        this.Log().Info($"PersistSessionData for sides '{string.Join(";", sides.Select(v => v.ToString()))}'");
        // The facade receives the connection session from commitSettings together with the single
        // resolved flag.
        return fittingManagerFacade.Value.SetDeviceDataAsync(sessionData, commitSettings.MediumConnectionSession, sides, tryReuseFittingId);
    }

    /// <summary>
    /// Can Transform To Device Data
    /// </summary>
    /// <param name="sessionData">Session Data</param>
    /// <returns>Return "Ture" or "False"</returns>
    private bool CanTransformToDeviceData(SessionData sessionData)
    {
        // The transformation needs both HISystemConfiguration and InstrumentSelection; if either
        // is missing, TransformSessionData returns null without timing anything.
        if (sessionData.HISystemConfiguration == null || sessionData.InstrumentSelection == null)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Transform Session Data
    /// </summary>
    /// <param name="sessionData">Session Data</param>
    /// <returns>Return Device Data</returns>
    private Sideable<HalDataTypes.DeviceData> TransformSessionData(SessionData sessionData)
    {
        if (!CanTransformToDeviceData(sessionData))
        {
            return null;
        }

        // Measure execution
        var watch = new Stopwatch();
        watch.Start();

        // Only this engine call falls inside the stopwatch; building the parameters with
        // ToExportSideableDeviceDataParameters is part of it.
        var deviceData = transformationEngine.Value.ExportSideableDeviceData(sessionData.ToExportSideableDeviceDataParameters());

        watch.Stop();

        // ElapsedMilliseconds is a whole number, so every stored value, and every min or max shown
        // with F2, ends in .00. The statistics are logged after each transformation.
        this.transformationEngineTransformForwardMeasurementsMs.Add(watch.ElapsedMilliseconds);
        DumpTransformSessionDataStatistics();

        return deviceData;
    }

    private void DumpTransformSessionDataStatistics()
    {
        // When info logging is off the summary is skipped, but timings keep being added to the
        // bag.
        if (!this.Log().IsInfoEnabled)
        {
            return;
        }

        if (!this.transformationEngineTransformForwardMeasurementsMs.Any())
        {
            return;
        }

        // Extract statistics
        var allMeasurements = this.transformationEngineTransformForwardMeasurementsMs.ToArray();
        // With fewer than 30 samples, the summary uses all of them without trimming.
        if (allMeasurements.Length < 30)
        {
            this.Log().Info($"[#] {nameof(TransformSessionData)}Statistics: [count: {allMeasurements.Length}; min: {allMeasurements.Min():F2} ms; avg: {allMeasurements.Average():F2} ms; max: {allMeasurements.Max():F2} ms; sum: {allMeasurements.Sum():F2} ms]");
            return;
        }

        // From 30 samples on, the sorted array drops the 3 lowest and 3 highest values. For
        // example, 30 samples keep indices 3 to 26, which is 24 values, so First and Last are the
        // trimmed minimum and maximum.
        Array.Sort(allMeasurements);
        double[] measurementsWithoutOutliners = new double[allMeasurements.Length - 6];
        Array.Copy(allMeasurements, 3, measurementsWithoutOutliners, 0, measurementsWithoutOutliners.Length);

        // Dump statistics
        this.Log().Info($"[#] {nameof(TransformSessionData)}Statistics: [count: {measurementsWithoutOutliners.Length}; min: {measurementsWithoutOutliners.First():F2} ms; avg: {measurementsWithoutOutliners.Average():F2} ms; max: {measurementsWithoutOutliners.Last():F2} ms; sum: {measurementsWithoutOutliners.Sum():F2} ms] <== NO OUTLIERS (-top3 -bottom3)");
    }
}
