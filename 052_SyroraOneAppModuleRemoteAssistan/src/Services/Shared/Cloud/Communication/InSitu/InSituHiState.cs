/*
 * Lists three states: Ready, InSitu and Unsettled.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.InSitu;

public enum InSituHiState
{
    Ready,
    InSitu,
    Unsettled,
}
