/*
 * A disposable wrapper around a value, to be released after use.
 */
using System;

namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    public interface IVolatileValueAccessor<T> : IDisposable
    {
        T Value { get; }
    }
}
