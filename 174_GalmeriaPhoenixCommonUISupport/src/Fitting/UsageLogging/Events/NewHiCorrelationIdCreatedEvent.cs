/*
 * Session-scoped usage-logging event recording that a new correlation id replaced an old one,
 * along with the left and right Hi correlation ids, reported as version 1.0.0.0. The session id
 * goes to the session base class, and the four ids are stored in getter-only properties, so the
 * event is fixed once built.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.Events
{
	[DataDictionary(Description = "", Type = FpDataDictionaryTypes.Event, Service = FpDataDictionaryServices.Godzilla, Comment = "No input given in input to developers")]
	[AutoListedUsageLoggingEvent]
	public class NewHiCorrelationIdCreatedEvent : UsageLoggingSessionEventBase
	{
		[DataDictionary(Description = "", Type = FpDataDictionaryTypes.Event, ValidFrom = "22.2")]
		public string NewCorrelationId { get; }

		[DataDictionary(Description = "", Type = FpDataDictionaryTypes.Event, ValidFrom = "22.2")]
		public string OldCorrelationId { get; }

		[DataDictionary(Description = "", Type = FpDataDictionaryTypes.Event, ValidFrom = "22.2")]
		public string LeftHiCorrelationId { get; }

		[DataDictionary(Description = "", Type = FpDataDictionaryTypes.Event, ValidFrom = "22.2")]
		public string RightHiCorrelationId { get; }

		[DataDictionary(Description = "Event version", ValidFrom = "20.2")]
		public override Version EventVersion
		{
			get { return new Version(1, 0, 0, 0); }
		}

		/// <summary>
		/// None of the ids is validated or compared, so null, empty or identical old and new values
		/// pass straight into the logged event.
		/// </summary>
		public NewHiCorrelationIdCreatedEvent(
			string sessionId,
			string newCorrelationId,
			string oldCorrelationId,
			string leftHiCorrelationId,
			string rightHiCorrelationId)
			: base(sessionId)
		{
			this.NewCorrelationId = newCorrelationId;
			this.OldCorrelationId = oldCorrelationId;
			this.LeftHiCorrelationId = leftHiCorrelationId;
			this.RightHiCorrelationId = rightHiCorrelationId;
		}
	}
}
