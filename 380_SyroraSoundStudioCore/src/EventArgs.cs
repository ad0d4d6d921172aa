using System;

namespace Syrora.SoundStudio
{
    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs()
        {
        }

        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
