/*
 * Session-scoped event recording a redirect to another tool, with a fixed event name and version
 * 1.0.0.0. ToolName has a public setter, and RemUsageLogFactory fills it in an object initializer
 * after construction, passing the caller's tool name through unchanged.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	[DataDictionary(Type = FpDataDictionaryTypes.Event, Service = FpDataDictionaryServices.Godzilla, DataSensitivity = Sensitivity.none)]
	[AutoListedUsageLoggingEvent]
	public class AutoFitToolRedirectEvent : UsageLoggingSessionEventBase
	{
		public AutoFitToolRedirectEvent(string sessionId) : base(sessionId)
		{}

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public string ToolName { get; set; }

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public override string EventName => "Galmeria.Phoenix.UsageLogging.AutoFitToolRedirectEvent";

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2, Description = "Event version")]
		public override Version EventVersion => new Version(1, 0, 0, 0);
	}
}
