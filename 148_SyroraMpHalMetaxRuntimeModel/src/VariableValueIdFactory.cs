/*
 * Hands out ids 0, 1, 2 and onward; Interlocked.Increment stops concurrent callers from getting
 * the same id.
 */
using System.Threading;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal class VariableValueIdFactory : IVariableValueIdFactory
    {
        private int nextId = -1;

        public int CreateNewValueId()
        {
            return Interlocked.Increment(ref nextId);
        }
    }
}
