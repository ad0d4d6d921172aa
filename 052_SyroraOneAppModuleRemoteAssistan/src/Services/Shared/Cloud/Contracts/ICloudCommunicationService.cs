/*
 * Declares asynchronous start and stop of cloud communication for a remote session.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
// using Galmeria.RemoteAssistance.Common.Commands; (unresolvable, unused)

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;

internal interface ICloudCommunicationService
{
    Task StartCommunication(RemoteSessionId remoteSessionId);
    /// <summary>
    /// Takes no session id, unlike StartCommunication.
    /// </summary>
    Task StopCommunication();
}
