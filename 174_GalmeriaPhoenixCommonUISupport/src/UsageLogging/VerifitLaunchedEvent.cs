/*
 * Verifit launch event that inherits Status and session-id handling from AutoFitLaunchedEvent and
 * overrides only the logged event name and version. RemUsageLogFactory sets Status to "Simulated"
 * or "Connected" the same way for both tools.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	[DataDictionary(Type = FpDataDictionaryTypes.Event, Service = FpDataDictionaryServices.Godzilla, DataSensitivity = Sensitivity.none)]
	[AutoListedUsageLoggingEvent]
	public class VerifitLaunchedEvent : AutoFitLaunchedEvent
	{
		public VerifitLaunchedEvent(string sessionId) : base(sessionId)
		{}

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public override string EventName => "Galmeria.Phoenix.CommonUI.Support.UsageLogging.VerifitLaunchedEvent";

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2, Description = "Event version")]
		public override Version EventVersion => new Version(1, 0, 0, 0);
	}
}
