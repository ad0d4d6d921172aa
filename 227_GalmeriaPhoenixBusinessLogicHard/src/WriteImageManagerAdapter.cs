/*
 * Adapts the business-logic write image manager to the hardware one as a singleton. For each write
 * it stores a wrapped form of the caller's callbacks under the session and port, subscribes it to
 * the hardware manager, forwards the converted package, and removes the stored entry when the
 * write ends.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using System.Threading.Tasks;

using global::Galmeria.Phoenix.Composition;

using HalWriteImageManager = global::Syrora.MpHal.DeviceUpdateManager.IWriteImageManager;

[Export("HalManagerAdapter", typeof(IWriteImageManager), IsSingleton = true)]
internal class WriteImageManagerAdapter : IWriteImageManager
{
    private readonly
        WrappedCallbackStorage<(string sessionId, string port), WriteImageCallbacksWrapper>
        wrappedWriteImageCallbacks;

    private readonly HalWriteImageManager writeImageManager;

    [ImportingConstructor]
    public WriteImageManagerAdapter(HalWriteImageManager writeImageManager)
    {
        this.wrappedWriteImageCallbacks =
            new WrappedCallbackStorage<(string sessionId, string port), WriteImageCallbacksWrapper>();
        this.writeImageManager = writeImageManager;
    }

    public async Task WriteImageAsync(
        string sessionId,
        string port,
        global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdatePackage package,
        IWriteImageCallbacks callbacks)
    {
        // Because of GetOrAdd, a second concurrent write to the same session and port reuses the
        // first caller's wrapper, and the wrapper built for the second caller is dropped.
        var callbacksWrapper = callbacks != null
                                   ? this.wrappedWriteImageCallbacks.GetOrAddHalWrappedCallback(
                                       (sessionId, port),
                                       callbacks.ApplyHalWrapping())
                                   : null;

        callbacksWrapper?.SubscribeToEvents(this.writeImageManager, sessionId, port);

        try
        {
            await this.writeImageManager.WriteImageAsync(sessionId, port, package?.ToHalType()).ConfigureAwait(false);
        }
        finally
        {
            // Removal sits in finally, so the stored entry is cleared even when the hardware write
            // throws.
            this.wrappedWriteImageCallbacks.RemoveWrappedCallback((sessionId, port));
        }
    }
}
