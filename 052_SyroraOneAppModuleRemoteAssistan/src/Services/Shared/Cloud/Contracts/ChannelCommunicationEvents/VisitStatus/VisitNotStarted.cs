/*
 * A visit-status event with no fields, signalling that the visit has not started.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;

internal class VisitNotStarted : VisitStatusEventData
{
    public VisitNotStarted() { }
}
