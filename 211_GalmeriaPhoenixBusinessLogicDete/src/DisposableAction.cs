/*
 * Wraps an action that runs at most once when disposed. Interlocked.Exchange takes the stored
 * action and clears it atomically, so repeated or concurrent Dispose calls run it only once. Empty
 * holds null and does nothing.
 */
using System;
using System.Threading;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal sealed class DisposableAction : IDisposable
    {
        public static readonly DisposableAction Empty = new DisposableAction(null);

        private Action disposeAction;

        public DisposableAction(Action disposeAction)
        {
            this.disposeAction = disposeAction;
        }

        public void Dispose()
        {
            var disposeAction = Interlocked.Exchange(ref this.disposeAction, null);
            if (disposeAction != null)
            {
                disposeAction();
            }
        }
    }
}
