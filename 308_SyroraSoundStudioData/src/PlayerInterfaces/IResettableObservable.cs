using System;

namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    /// <summary>
    /// An observable that can be started over.
    /// </summary>
    public interface IResettableObservable<out T> : IObservable<T>
    {
        void Reset();
    }
}
