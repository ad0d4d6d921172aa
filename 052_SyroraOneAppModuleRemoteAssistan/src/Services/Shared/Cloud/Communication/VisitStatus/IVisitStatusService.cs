/*
 * Declares a cancellable asynchronous report that a visit has ended.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.VisitStatus;

internal interface IVisitStatusService
{
    Task SendEndVisitAsync(CancellationToken cancellationToken);
}
