/*
 * An untyped completion handle, so calls of any result type can share one pending-call dictionary.
 */
using System;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.TaskCompletionSource
{
    public abstract class TcsWrapper
    {
        public abstract void SetResult(object o);
        public abstract void SetException(Exception e);
    }
}
