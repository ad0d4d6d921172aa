/*
 * Records that title page templates were modified. No details of the change are logged, only the
 * session id.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [AutoListedUsageLoggingEvent]
    [DataDictionary(
        Description = "Upload usage counter data to Godzilla",
        Type = DataDictionaryValues.DataDictionaryClasses.Event,
        Service = DataDictionaryValues.Services.Godzilla,
        DataSensitivity = DataDictionaryValues.Sensitivity.LOW,
        ValidFrom = "20.2"
        )]
    public sealed class TitlePageTemplatesModifiedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The constructor just forwards the session id; this class holds no data of its own.
        /// </summary>
        public TitlePageTemplatesModifiedEvent(string sessionId)
            : base(sessionId)
        {
        }

        [DataDictionary(Description = "Event version")]
        public override System.Version EventVersion => new System.Version(1, 0, 0, 0);
    }
}
