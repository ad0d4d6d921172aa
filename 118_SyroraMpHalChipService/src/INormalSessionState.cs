/*
 * A session state that adds an asynchronous clean-up step.
 */
namespace Syrora.MpHal.ChipService;

internal interface INormalSessionState : ISessionState
{
    Task CleanAsync();
}
