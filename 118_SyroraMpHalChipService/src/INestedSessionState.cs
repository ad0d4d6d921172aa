/*
 * Disposable state whose medium release takes a flag named releaseNestedState.
 */
namespace Syrora.MpHal.ChipService;

internal interface INestedSessionState : IDisposable
{
    Task ReleaseAssignedMediumAsync(bool releaseNestedState);
}
