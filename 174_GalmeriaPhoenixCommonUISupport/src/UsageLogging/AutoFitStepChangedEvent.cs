/*
 * Session-scoped event recording the step the user moved to, with its own event name and version
 * 1.0.0.0. RemUsageLogging sets StepName to a shared step name such as "Setup" or "Finish" taken
 * from its view-name table, not to the raw view name.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	[DataDictionary(Type = FpDataDictionaryTypes.Event, Service = FpDataDictionaryServices.Godzilla, DataSensitivity = Sensitivity.none)]
	[AutoListedUsageLoggingEvent]
	public class AutoFitStepChangedEvent : UsageLoggingSessionEventBase
	{
		public AutoFitStepChangedEvent(string sessionId) : base(sessionId)
		{}

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public string StepName { get; set; }

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public override string EventName => "Galmeria.Phoenix.UsageLogging.AutoFitStepChangedEvent";

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2, Description = "Event version")]
		public override Version EventVersion => new Version(1, 0, 0, 0);
	}
}
