/*
 * Shared do-nothing handle; the private constructor leaves Instance as the only object of this
 * type.
 */
using System;

namespace Syrora.MpHal.LoggingInterface
{
    public sealed class NullScope : IDisposable
    {
        public static NullScope Instance { get; } = new NullScope();

        private NullScope()
        {
        }

        public void Dispose()
        {
            // do nothing
        }
    }
}
