using System;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    /// <summary>
    /// Generic event payload carrying a single value, used for each framed text message the
    /// receiver delivers.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
