/*
 * Defines the event and data shapes written to usage logging for AutoFit and REM. Every event
 * derives from a base that stores the session id given to its constructor, and each concrete event
 * fixes its EventName and EventVersion through overrides. The data classes form a small hierarchy:
 * a base record with side and input level, extended either with input and output spectra for
 * insertion gain or with three speech spectra for speechmapping. DataDictionary attributes mark
 * each type and property as sensitive and record the release from which it is valid.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging
{
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    public abstract class AutoFitUsageLoggingEventBase : UsageLoggingEventBase
    {
        /// <summary>
        /// The session id can be null, because the factory builds the data-collected event with
        /// sessionData?.SessionId.
        /// </summary>
        public AutoFitUsageLoggingEventBase(string sessionId)
        {
            SessionId = sessionId;
        }

        [DataDictionary(ValidFrom = "21.2", Comment = "Anonymized identifier for the fitting session")]
        public string SessionId { get; set; }
    }

    /// <summary>
    /// Side holds a StrictSide name, and InputLevel holds the raw integer level rather than a
    /// label.
    /// </summary>
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    public class AutoFitLoggingData
    {
        [DataDictionary(ValidFrom = "21.2")]
        public string Side { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public int InputLevel { get; set; }
    }

    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    public class InsertionGainLoggingData : AutoFitLoggingData
    {
        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Input { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Output { get; set; }
    }

    /// <summary>
    /// Ltass is filled from the normal assessment spectrum, and Percentile30 and Percentile99 from
    /// the soft and loud ones. The two percentile fields stay null at input level 90.
    /// </summary>
    [DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    public class SpeechmappingLoggingData : AutoFitLoggingData
    {
        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Ltass { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Percentile30 { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Percentile99 { get; set; }
    }

    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    [AutoListedUsageLoggingEvent]
    public class RemModuleConnectedEvent : AutoFitUsageLoggingEventBase
    {
        public RemModuleConnectedEvent(string sessionId): base(sessionId)
        {

        }

        [DataDictionary(ValidFrom = "21.2")]
        public string ModuleName { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string ModuleId { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string Procedure { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string OfficeConnectionType { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string[] ConnectedSides { get; set; }

        /// <summary>
        /// True when any side has an acquired calibration.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Comment = "OBS: new data in element")]
        public bool ExternalCalibration { get; set; }

        [DataDictionary(ValidFrom = "21.2", Comment = "this event moved here from module Businesslogic.AutofitManager, observe also this data piece is new")]
        public string[] CalibrationDates { get; set; }

        [DataDictionary(ValidFrom = "21.2", Comment = "OBS: new data in element")]
        public string[] CalibrationSides { get; set; }

        [DataDictionary(ValidFrom = "21.2", Comment = "OBS: new data in element")]
        public override Version EventVersion => new Version(1, 1, 0, 0);

        [DataDictionary(ValidFrom = "21.2", Comment = "OBS: new data in element")]
        public override string EventName => "Galmeria.Phoenix.BusinessLogic.AutoFitManager.UsageLogging.RemModuleConnectedEvent";
    }

    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    [AutoListedUsageLoggingEvent]
    public class RemModuleLaunchedEvent : AutoFitUsageLoggingEventBase
    {
        public RemModuleLaunchedEvent(string fittingSessionId) : base(fittingSessionId)
        {
        }

        [DataDictionary(ValidFrom = "21.2")]
        public override string EventName => "Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging.RemModuleLaunchedEvent";

        [DataDictionary(ValidFrom = "21.2")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

        [DataDictionary(ValidFrom = "21.2")]
        public string ModuleName { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string ModuleId { get; set; }
    }

    [DataDictionary(Description = "Upload usage counter data to Godzilla", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.Sensitive)]
    [AutoListedUsageLoggingEvent]
    public class TargetDataSentToRemEvent : AutoFitUsageLoggingEventBase
    {
        public TargetDataSentToRemEvent(string fittingSessionId) : base(fittingSessionId)
        {
        }

        [DataDictionary(ValidFrom = "23.1")]
        public override string EventName => "Galmeria.Phoenix.UsageLogging.TargetDataSentToRemEvent";

        [DataDictionary(ValidFrom = "23.1")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

        [DataDictionary(ValidFrom = "23.1")]
        public string Rationale { get; set; }
    }
}
