/*
 * Supplies a fixed list of usage-logging event type names, each paired with a version, through
 * IListKnownGodzillaEvents. The sequence comes from an iterator, so it is built lazily and every
 * enumeration yields the same eleven entries again, in the same order.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;

using System;
using System.Collections.Generic;
using global::Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using global::Galmeria.Phoenix.Composition;

[Export(typeof(IListKnownGodzillaEvents))]
public class GodzillaEventListProvider : IListKnownGodzillaEvents
{
    /// <summary>
    /// Entries are full type names held as plain strings, so renaming or moving one of these event
    /// classes does not change this list; the strings must be kept matching by hand.
    /// </summary>
    public IEnumerable<(string, Version)> GetWhitelistedEvents()
    {
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.CloudStatusChangedEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.ConnectToCloudCompletedEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.ConnectToCloudRequestedEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.ConnectToHearingInstrumentsEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.HcpEndUserConnectionChangeEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.HIsConnectionStatusChangedEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.RemoteAssistanceTurnOnOffEvent", new Version(1, 1, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.TextChatEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.VideoChatEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.VideoLibraryUsedEvent", new Version(1, 0, 0, default));
        yield return ("Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events.WaitingRoomEvent", new Version(1, 0, 0, default));
    }
}
