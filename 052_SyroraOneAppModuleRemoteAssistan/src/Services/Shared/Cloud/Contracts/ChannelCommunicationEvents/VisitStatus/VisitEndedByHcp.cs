/*
 * A visit-status event with no fields; its type name is the whole signal.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;

internal class VisitEndedByHcp : VisitStatusEventData
{
    public VisitEndedByHcp() { }
}
