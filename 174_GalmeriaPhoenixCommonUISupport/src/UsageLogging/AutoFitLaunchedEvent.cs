/*
 * Session-scoped usage event for a tool launch, with a settable Status string, a fixed event name
 * and version 1.0.0.0. RemUsageLogFactory fills Status with "Simulated" or "Connected".
 * VerifitLaunchedEvent derives from this class and overrides only the name and version.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	[DataDictionary(Type = FpDataDictionaryTypes.Event, Service = FpDataDictionaryServices.Godzilla, DataSensitivity = Sensitivity.none)]
	[AutoListedUsageLoggingEvent]
	public class AutoFitLaunchedEvent : UsageLoggingSessionEventBase
	{
		public AutoFitLaunchedEvent(string sessionId) : base(sessionId)
		{}

		[DataDictionary(ValidFrom = "20.2")]
		public string Status { get; set; }

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public override string EventName => "Galmeria.Phoenix.CommonUI.Support.UsageLogging.AutoFitLaunchedEvent";

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2, Description = "Event version")]
		public override Version EventVersion => new Version(1, 0, 0, 0);
	}
}
