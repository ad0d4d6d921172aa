/*
 * Non-abstract base for the visit-status events; it adds no members to its parent.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;

public class VisitStatusEventData : CloudCommunicationEventData
{
    public VisitStatusEventData() { }
}
