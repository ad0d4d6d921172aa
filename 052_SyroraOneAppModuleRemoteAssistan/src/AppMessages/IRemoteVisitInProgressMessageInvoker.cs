/*
 * Lets the visit flow switch the remote-visit-in-progress message on or off.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.AppMessages;

internal interface IRemoteVisitInProgressMessageInvoker
{
    void MarkVisitModuleAsEnabled();

    void MarkVisitModuleAsDisabled();
}
