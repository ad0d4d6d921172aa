/*
 * Usage-logging event recording a failed spoken-notification package upload, with the progress
 * reached, an error id and an info message. Its attributes register it as a non-sensitive
 * data-dictionary event and list it automatically for usage logging.
 */
namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
	using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
	using Galmeria.Phoenix.DataDictionary;

	[DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.No)]
	[AutoListedUsageLoggingEvent]
	public class SpokenNotificationPackageUploadFailEvent : UsageLoggingEventBase
	{
		/// <summary>
		/// Values are stored exactly as given; no range is checked on the progress value.
		/// </summary>
		public SpokenNotificationPackageUploadFailEvent(double updateProgress, string errorId, string infoMessage)
		{
			this.UpdateProgress = updateProgress;
			this.ErrorId = errorId;
			this.InfoMessage = infoMessage;
		}

		[DataDictionary(ValidFrom = "25.1")]
		public string ErrorId { get; }

		[DataDictionary(ValidFrom = "25.1")]
		public string InfoMessage { get; }

		[DataDictionary(ValidFrom = "25.1")]
		public double UpdateProgress { get; }

		/// <summary>
		/// Gets event version. To be updated on the any change of the event's data.
		/// </summary>
		[DataDictionary(ValidFrom = "25.1", Description = "Event version")]
		public override System.Version EventVersion
		{
			get { return new System.Version(1, 0, 0, 0); }
		}
	}
}
