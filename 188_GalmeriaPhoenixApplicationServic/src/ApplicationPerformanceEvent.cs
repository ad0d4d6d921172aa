/*
 * Defines the performance event sent to Godzilla: an ActionType, total elapsed milliseconds,
 * optional details and an ordered list of named, timed steps. DataDictionary attributes record the
 * description, service and sensitivity, and give each property a ValidFrom marker. The class also
 * carries the AutoListedUsageLoggingEvent marker. Its EventVersion of 1.1.0 is the version
 * GodzillaEventListProvider whitelists for this type, so the two must change together.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [DataDictionary(Description = "Upload usage counter data to Godzilla", Type = DataDictionaryPurpose.Event,
        Service = ServiceType.Godzilla,
        DataSensitivity = Sensitivity.NoPII)]
    [AutoListedUsageLoggingEvent]
    public class ApplicationPerformanceEvent : UsageLoggingEventBase
    {
        public ApplicationPerformanceEvent(ActionType actionType, long elapsedMilliseconds)
        {
            ActionType = actionType;
            ElapsedMilliseconds = elapsedMilliseconds;
        }

        [DataDictionary(ValidFrom = "23.1")]
        public ActionType ActionType { get; }

        [DataDictionary(ValidFrom = "23.1")]
        public long ElapsedMilliseconds { get; set; }

        [DataDictionary(ValidFrom = "23.2")]
        public string? EventDetails { get; set; }

        /// <summary>
        /// A new Version is built on each read; raising it without updating the whitelist entry
        /// makes the versions disagree.
        /// </summary>
        [DataDictionary(ValidFrom = "23.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 1, 0);

        /// <summary>
        /// The list starts empty and cannot be replaced, so callers append steps to this same list
        /// in order.
        /// </summary>
        [DataDictionary(ValidFrom = "23.2")]
        public List<PerformanceStep> Steps { get; } = new List<PerformanceStep>();
    }

    /// <summary>
    /// Values are explicit and start at 1, so default(ActionType), which is 0, names no member.
    /// </summary>
    public enum ActionType
    {
        ApplicationBootstrap = 1,
        NoahDataLoaded = 2,
        ViewModelInitialization = 3,
        ViewInitialization = 4,
        StopApplication = 5,
        ToolNavigation = 6,
        OrganizerStepNavigation = 7,
        Detect = 8,
        Connect = 9,
        SaveFittingSession = 10,
        ActivateView = 11,
        RemoveView = 12,
        RenderView = 13,
        FirmwarePackageDownloaded = 14,
        FirmwarePackageProgrammed = 15,
        ApplicationProcessCreationTime = 16,
        HiFirmwareUpgrade = 17,
        F5_SessionManager_LoadFittingSessionDataAsync = 18,
        ApplicationInitializationTime = 19,
        // The performance areas the UI sensors measure (172 UiPerformanceSensorGodzillaAdapterFactory)
        ChangingStep = 20,
        ChangingTool = 21,
        Detection = 22,
        ConnectFlow = 23,
        UI_ActivateView = 24,
        UI_RemoveViewFromRegion = 25,
        UI_ConflatedRenderView = 26,
        DetailedSaveFittingSession = 27,
    }

    [DataDictionary(Description = "Upload usage counter data to Godzilla", Type = DataDictionaryPurpose.Event,
        Service = ServiceType.Godzilla,
        DataSensitivity = Sensitivity.NoPII)]
    public class PerformanceStep
    {
        /// <summary>
        /// One named timing inside a performance event; both values stay settable after
        /// construction.
        /// </summary>
        public PerformanceStep(string name, long time)
        {
            Name = name;
            Time = time;
        }

        [DataDictionary(ValidFrom = "23.1")]
        public string Name { get; set; }

        [DataDictionary(ValidFrom = "23.1")]
        public long Time { get; set; }
    }
}
