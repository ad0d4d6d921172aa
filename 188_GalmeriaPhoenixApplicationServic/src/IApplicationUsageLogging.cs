using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// No explicit numbers are given, so values follow declaration order from 0 (Performance = 0,
    /// UsageLogging = 9). Insert new members only at the end.
    /// </summary>
    public enum SuspiciousApplicationBehaviourCategory : int
    {
        Performance,
        Detect,
        Connect,
        CoreDump,
        Onboarding,
        NoahProxy,
        MediaPlayerVersionIsNotValid,
        Represcription,
        FirmwareUpdate,
        UsageLogging,
        UnintendedUseOfSystem,
        CompromisedApplicationIntegrity,

        // Other names the callers use for the same values.
        NamedPipe = NoahProxy,
        HalReportedInvalidHiid = 12,
        SuspiciousStartup = 13,
        // A failure in onboarding code (172 OnboardingSafeExecutor)
        System = 14,
        // 179 InstructionVideosModule / InstructionVideosViewModel track the invalid media player under this name
        DetailedExternalHandling = MediaPlayerVersionIsNotValid
    }

    /// <summary>
    /// Values are explicit. Keep existing numbers stable and add new cases after 10.
    /// </summary>
    public enum SuspiciousApplicationBehaviourUseCase : int
    {
        Startup = 0,
        HipcConfigurationNull = 1,
        CoreDumpFlow = 2,
        Onboarding = 3,
        NoahProxyHeartbeat = 4,
        NoahProxyReadLoop = 5,
        MediaPlayerVersionIsNotValid = 6,
        UnknownPendingReprescriptionEvent = 7,
        CheckingIfFirmwareUpdateShouldBePossible = 8,
        InvalidDetectInformation = 9,
        UsageLogging = 10,
        PhoenixNoahProxyCommunication = 11,
        ReadingHiDiagnosticsData = 12,

        // Other names the callers use for the same values.
        CoreDumpFlowFailed = CoreDumpFlow,
        GetHiidData = 13,
        HipcConfigurationError = HipcConfigurationNull,
        ApplicationStartup = Startup,
        // A failure in onboarding code (172 OnboardingSafeExecutor)
        OnboardingFunctionTrace = 14,
        // 179 InstructionVideosModule / InstructionVideosViewModel ("Media Player Version is not valid")
        DetailedExternalHandlingMessage = MediaPlayerVersionIsNotValid
    }

    /// <summary>
    /// Entry point for collecting usage events. Initialize takes the configuration, and events can
    /// then be tracked, deferred or grouped into logical sessions.
    /// </summary>
    public interface IApplicationUsageLogging
    {
        /// <summary>
        /// Indicates whether analytics collector has been initialized
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Indicates whether logging is enabled
        /// </summary>
        bool IsLoggingEnabled { get; set; }

        /// <summary>
        /// Indicates whether a session is currently in progress
        /// </summary>
        bool IsInSession { get; }

        /// <summary>
        /// Initialize the analytics collector
        /// </summary>
        /// <param name="configuration">The analytics configuration to be used.</param>
        /// <param name="country">Country of the user</param>
        /// <param name="initialEvent">Optional event to track right after the initialization was completed</param>
        void Initialize(AnalyticsConfiguration configuration, string country, UsageLoggingEventBase? initialEvent = null);

        /// <summary>
        /// Uninitialize the analytics collector
        /// </summary>
        void Uninitialize();

        /// <summary>
        /// Sets default region when the analytics collector is already initialized
        /// </summary>
        /// <param name="region">The region to be used.</param>
        void SetDefaultRegion(string region);

        /// <summary>
        /// Starts a logical session in the analytics collector
        /// </summary>
#pragma warning disable CA1716
        void StartLogicalSession();
#pragma warning restore CA1716

        /// <summary>
        /// Ends a logical session in the analytics collector
        /// </summary>
#pragma warning disable CA1716
        void EndLogicalSession();
#pragma warning restore CA1716

        /// <summary>
        /// Tracks a Godzilla event for upload
        /// </summary>
        /// <typeparam name="TEvent">Type of event to log</typeparam>
        /// <param name="eventToLog">Event to log</param>
        void TrackEvent<TEvent>(TEvent eventToLog) where TEvent : UsageLoggingEventBase;

        /// <summary>
        /// Defers an event until passed to the analytics service
        /// </summary>
        /// <typeparam name="TEvent">Type of event to log</typeparam>
        /// <param name="eventToLog">Event to defer track</param>
        void DeferEvent<TEvent>(TEvent eventToLog) where TEvent : UsageLoggingEventBase;

        /// <summary>
        /// Tracks a .NET exception for upload
        /// </summary>
        /// <param name="exception">Exception to track</param>
        void TrackException(Exception exception);

        /// <summary>
        /// Tracks a suspicious .NET exception for upload
        /// </summary>
        /// <param name="category">Affected category</param>
        /// <param name="useCase">Affected use case</param>
        /// <param name="exception">Exception to track</param>
        void TrackSuspiciousException(SuspiciousApplicationBehaviourCategory category, SuspiciousApplicationBehaviourUseCase useCase, Exception exception);

        /// <summary>
        /// Tracks a suspicious application behaviour
        /// </summary>
        /// <param name="category">Affected category</param>
        /// <param name="useCase">Affected use case</param>
        /// <param name="breadcrumbs">A collection of breadcumbs leading to the suspicious behaviour</param>
        void TrackSuspiciousApplicationBehaviour(SuspiciousApplicationBehaviourCategory category, SuspiciousApplicationBehaviourUseCase useCase, IEnumerable<string> breadcrumbs);

        /// <summary>
        /// Sets correlation ID to be logged along business events
        /// </summary>
        /// <param name="correlationId">Correlation ID</param>
        void SetCorrelationId(Guid? correlationId);

        /// <summary>
        /// Tracks the user's going from one view to another.
        /// </summary>
        void TrackNavigation(string fromView, string toView, ViewActivationSource source);
    }
}
