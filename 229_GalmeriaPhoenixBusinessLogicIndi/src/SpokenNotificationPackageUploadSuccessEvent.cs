namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
	using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
	using Galmeria.Phoenix.DataDictionary;

	/// <summary>
	/// Usage-logging event for a successful package upload; it carries no payload beyond the event
	/// version.
	/// </summary>
	[DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.No)]
	[AutoListedUsageLoggingEvent]
	public class SpokenNotificationPackageUploadSuccessEvent : UsageLoggingEventBase
	{
		/// <summary>
		/// Gets event version. To be updated on the any change of the event's data.
		/// </summary>
		[DataDictionary(ValidFrom = "25.1", Description = "Event version")]
		public override System.Version EventVersion
		{
			// Bump this version if any data property is ever added to the event.
			get { return new System.Version(1, 0, 0, 0); }
		}
	}
}
