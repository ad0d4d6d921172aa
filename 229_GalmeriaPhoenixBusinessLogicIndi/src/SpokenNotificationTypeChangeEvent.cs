/*
 * Usage-logging event recording a change of spoken-notification type for one side. Its attributes
 * mark it non-sensitive and list it automatically for usage logging.
 */
namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
	using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
	using Galmeria.Phoenix.DataDictionary;

	[DataDictionary(Description = "Upload usage counter data to Godzilla", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.No)]
	[AutoListedUsageLoggingEvent]
	public class SpokenNotificationTypeChangeEvent : UsageLoggingEventBase
	{
		/// <summary>
		/// Both values are taken as strings and stored unchanged, so callers convert the
		/// notification type and side themselves.
		/// </summary>
		public SpokenNotificationTypeChangeEvent(string notificationType, string side)
		{
			this.NotificationType = notificationType;
			this.Side = side;
		}
		
		[DataDictionary(ValidFrom = "23.1")]
		public string NotificationType { get; }

		[DataDictionary(ValidFrom = "23.1")]
		public string Side { get; }

		/// <summary>
		/// Gets event version. To be updated on the any change of the event's data.
		/// </summary>
		[DataDictionary(ValidFrom = "23.1", Description = "Event version")]
		public override System.Version EventVersion
		{
			get { return new System.Version(1, 0, 0, 0); }
		}
	}
}
