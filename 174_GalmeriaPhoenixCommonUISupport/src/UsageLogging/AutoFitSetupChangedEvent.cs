/*
 * Setup-change event that reuses the Setting and Value properties of VerifitSetupChangedEvent and
 * replaces only the logged event name and version. RemUsageLogFactory fills Setting with the
 * AutoFitSetting member name and Value with the caller's text.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	[DataDictionary(Type = FpDataDictionaryTypes.Event, Service = FpDataDictionaryServices.Godzilla, DataSensitivity = Sensitivity.none)]
	[AutoListedUsageLoggingEvent]
	public class AutoFitSetupChangedEvent : VerifitSetupChangedEvent
	{
		public AutoFitSetupChangedEvent(string sessionId) : base(sessionId)
		{}

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public override string EventName => "Galmeria.Phoenix.UsageLogging.AutoFitSetupChangedEvent";

		[DataDictionary(ValidFrom = FpDataDictionaryValidFromDates.Version_21_2)]
		public override Version EventVersion => new Version(1, 0, 0, 0);
	}
}
