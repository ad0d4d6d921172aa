/*
 * Usage-logging event naming the video library used in a session and its version; the library
 * arrives as a VideoLibraryUsed value and becomes a string, while the version string is kept as
 * passed.
 */
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

[DataDictionary(Type = "Event",
    DataSensitivity = Sensitivity.Normal, ValidFrom = "24.2",
    Service = "Godzilla",
    Purpose = "Gather information which library has been used to conduct remote fitting session")]
[AutoListedUsageLoggingEvent]
public class VideoLibraryUsedEvent : UsageLoggingEventBase
{
    [DataDictionary(ValidFrom = "24.2")]
    public string LibraryUsed { get; }
    [DataDictionary(ValidFrom = "24.2")]
    public string LibraryVersion { get; }

    public VideoLibraryUsedEvent(VideoLibraryUsed libUsed, string libVersion)
    {
        LibraryUsed = libUsed.ToString();
        // No check is made, so a null or empty version is logged as is.
        LibraryVersion = libVersion;
    }

    [DataDictionary(ValidFrom = "24.2", Description = "Event version")]
    public override Version EventVersion => new(1, 0, 0, 0);
}
