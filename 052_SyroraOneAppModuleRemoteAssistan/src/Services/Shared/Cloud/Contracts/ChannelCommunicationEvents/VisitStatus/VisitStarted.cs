/*
 * A visit-status event with no fields, signalling that the visit has started.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;

internal class VisitStarted : VisitStatusEventData
{
    public VisitStarted() { }
}
